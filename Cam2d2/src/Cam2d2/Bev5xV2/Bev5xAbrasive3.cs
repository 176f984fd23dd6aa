/*
 * Computes feed rates along a bevelled abrasive waterjet cut, slowing where the path turns sharply
 * or the bevel makes the cut thicker, and ramping between speeds within the machine's acceleration
 * and deceleration distances. Execute and the static Calculate (when not marking) hand a point
 * list to Calc, which builds a top and a bottom arc for each segment. Calc gets high and low feeds
 * from the bevel thickness via SpeedInfo and FeedRate, and picks a starting feed with AngleSpeed.
 * Balance then lowers neighbouring feeds until their differences fit the ramps, and SplitAndDivide
 * cuts each segment into acceleration, high-feed and deceleration pieces, from which Calc rebuilds
 * the points. Machines that are not in a variable-speed AWJ mode take the FixedSpeed path instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// User command whose Execute runs the calculation on a selected part with debug plots, while
    /// the static Calculate offers the same calculation to other code without plotting. Calc keeps
    /// no state between calls, so Calculate can make a fresh instance each time.
    /// </summary>
    class Bev5xAbrasive3 :IUserCommand
    {
        #region IUserCommand Members

        /// <summary>
        /// Supplies the display name and unique id; shortkey is left as it was passed in.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = "Abrasive Waterjet Bevel Compensation 5x Full Arc";
            unique_id = "Bev5xAWJ";
        }
        #endregion

        /// <summary>
        /// Takes the part picked by the user and uses its first PrepCut3d operation. It plots the
        /// low-feed curve of the raw points, fits arcs to them, and runs Calc with debug plotting
        /// on.
        /// </summary>
        public void Execute()
        {
            // Select a part
            LinkListNode<Entity> ename = CamAPI.SelectPart();
            // Cancelling the selection, a part without a PrepCut3d operation, or no
            // material/machine choice each end the command with no output.
            if (ename == null)
                return;

            EntityPart enamepart = ename.Data as EntityPart;
            PrepCut3d cut3d = null;
            foreach (var op in enamepart.Part.Operations)
            {
                if (op is PrepCut3d)
                {
                    cut3d = op as PrepCut3d;
                    break;
                }
            }
            if (cut3d == null)
                return;

            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat,out mac))
                return;

            // create the plot with original feeds
            PlotLowSpeed(cut3d.points, mat, mac, cut3d.quality, 1);

            // Fit arcs
            List<PrepCut3d.Point3DVec> mergePts = ArcFit3d.Execute(cut3d.points, 0.02, 0.017453292519943295, 0.1);

            // Setting debug to true makes Calc draw the arcs coloured by feed, plus the feed, high
            // and low curves.
            Calc(mergePts, mat, mac, cut3d.quality, true);
        }

        /// <summary>
        /// Draws a 2D polyline of the low feed against accumulated distance. The low feed comes
        /// from SpeedInfo, using the length of each point's CutDir as the thickness. v is the
        /// colour passed to CadAPI.AddPoly.
        /// </summary>
        private void PlotLowSpeed(List<PrepCut3d.Point3DVec> points, Material2 mat, Machine2 mac, Quality quality, int v)
        {
            Poly2d pl = new Poly2d();
            double sum = 0;
            for (int i=0; i < points.Count; i++)
            {
                PrepCut3d.Point3DVec pt = points[i];
                double h, l, ac, dc;
                int steps;
                SpeedInfo(mat, mac, quality, pt.CutDir.Length, out h, out l, out steps, out ac, out dc);
                pl.Add(new Point2d(sum, l));

                if (i > 0)
                    sum += points[i - 1].Position.Distance(points[i].Position);
            }
            CadAPI.AddPoly(pl, v);

        }
        /// <summary>
        /// With marking set, every point is copied with both feeds set to the material's marking
        /// speed, and no bevel logic runs. Otherwise a new instance runs Calc without plotting. In
        /// both branches the caller's points are copied rather than changed.
        /// </summary>
        public static List<PrepCut3d.Point3DVec> Calculate(List<PrepCut3d.Point3DVec> pts, Material2 mat, Machine2 mac, Quality q,bool marking)
        {
            if (marking)
            {
                List<PrepCut3d.Point3DVec> outpts = new List<PrepCut3d.Point3DVec>();
                foreach (PrepCut3d.Point3DVec p in pts)
                {
                    PrepCut3d.Point3DVec t = new PrepCut3d.Point3DVec(p);
                    t.Feed = t.Feed2 = mat.MarkingSpeed;
                    outpts.Add(t);
                }
                return outpts;
            }
            Bev5xAbrasive3 bev5 = new Bev5xAbrasive3();
            return bev5.Calc(pts, mat, mac, q, false);
        }
        /// <summary>
        /// Works on copies, so pointsin is left unchanged. Each pair of consecutive points becomes
        /// one segment. The result has one point per piece made by SplitAndDivide plus a closing
        /// end point, with CutDir taken from the pieces' direction vectors.
        /// </summary>
        private List<PrepCut3d.Point3DVec> Calc(List<PrepCut3d.Point3DVec> pointsin, Material2 mat, Machine2 mac, Quality quality,bool debug=false)
        {
            List<PrepCut3d.Point3DVec> outpts = new List<PrepCut3d.Point3DVec>();
            foreach (var p in pointsin)
                outpts.Add(new PrepCut3d.Point3DVec(p));

            // Only an AWJ machine in a variable speed mode gets the bevel-aware feeds; every other
            // case gets one constant feed per point.
            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == SpeedMode.NoSpeed || mac.Type != MachineType.AWJ)
            {
                return FixedSpeed(mat, mac, quality, outpts);
            }

            //  for each segment
            //      create the top arc (same dir arcs as below)
            //      create the bottom arc
            List<Arc3d> top = new List<Arc3d>();
            List<Arc3d> bot = new List<Arc3d>();
            Poly3d plArcs = new Poly3d();
            // The top arc runs from point i-1 through its ArcPos to point i. The bottom arc uses
            // the same points moved by minus CutDir. Its middle comes from the cut direction
            // interpolated halfway along the top arc, so top and bottom bend the same way.
            for (int i = 1; i < outpts.Count; i++)
            {
                Arc3d t = new Arc3d(outpts[i - 1].Position, outpts[i - 1].ArcPos, outpts[i].Position);
                // Flattening every top arc (0.01 tolerance, one degree in radians) into one
                // polyline lets CalcArcGrid refit the whole path with a looser tolerance. That way
                // a radius spread over several short segments can still be found.
                plArcs.Add(t.Flatten(0.01, 0.017453292519943295), false);
                top.Add(t);
                Vector3d md = t.InterpolateVectors(outpts[i - 1].CutDir, outpts[i].CutDir, 0.5, false, false);
                Arc3d b = new Arc3d(outpts[i - 1].Position - outpts[i - 1].CutDir, t.MidPoint - md, outpts[i].Position - outpts[i].CutDir);
                bot.Add(b);
            }
            plArcs.Clean(0.01);

            // Refitted arcs (0.05 tolerance) are put in a spatial grid. GetArc looks up the arc
            // near each segment midpoint to get the local radius and sweep for AngleSpeed.
            GeometryGrid3d<Arc3d> arcs = CalcArcGrid(plArcs, 0.05);

            List<BevAbrInfo> binfo = new List<BevAbrInfo>();
            for (int i = 0; i < top.Count; i++)
            {
                // A point's own quality overrides the current one and carries forward to later
                // segments until another point sets one.
                if (outpts[i].Q != Quality.None)
                    quality = outpts[i].Q;
                // dir1 and dir2 run from the top edge to the bottom edge at the segment's start
                // and end, which equals minus CutDir. Their length is the material thickness along
                // the bevel, and that is what SpeedInfo takes.
                Vector3d dir1 = new Vector3d(top[i].StartPoint, bot[i].StartPoint);
                Vector3d dir2 = new Vector3d(top[i].EndPoint, bot[i].EndPoint);

                // high, low
                double hi, lo, ac, dc;
                int steps;
                SpeedInfo(mat, mac, quality, dir1.Length, out hi, out lo, out steps, out ac, out dc);

                // A value of -1 for radius and sweep means no usable arc was found, and AngleSpeed
                // then skips its radius limit.
                double h = -1;
                double sweep = -1;
                Arc3d a = GetArc(top[i].MidPoint, arcs);
                if (a != null)
                    if (!a.Linear)
                    {
                        h = a.Radius;
                        sweep = a.SweepAngle;
                    }
                double turnAngle = GetTurnAngle(top, i); // get turn angle from straight (r ~ infinity)

                double angAdj = 0;
                // For the first segment, t, r and sweep are -1, so only the turn angle counts. The
                // two angle constants are 3° and 45° in radians.
                if (i == 0)  // nothing before the first segment
                    angAdj = AngleSpeed(turnAngle, lo, hi, 0.05235987755982989, 0.7853981633974483, -1, -1, -1);
                else
                    angAdj = AngleSpeed(turnAngle, lo, hi, 0.05235987755982989, 0.7853981633974483, dir1.Length, h, sweep);

                // if we have a short line with a long bevel then we will have slow feed
                // otherwise, the entire line will be very slow feed.
                if (bot[i].Length > top[i].Length && top[i].Length > mac.MinLineLength)
                {
                    // When the bottom arc is longer than the top (the bevel fans out) and the top
                    // is longer than MinLineLength, the feed is scaled by top length times
                    // thickness over the area between the arcs, counted as two triangles. Example:
                    // top 10, thickness 20 and area 250 give adj 0.8, so a feed of 500 becomes
                    // 400, but never below SpeedMinCutting.
                    Triangle3d t1 = new Triangle3d(top[i].StartPoint, top[i].EndPoint, bot[i].StartPoint);
                    Triangle3d t2 = new Triangle3d(bot[i].StartPoint, top[i].EndPoint, bot[i].EndPoint);
                    double area = t1.Area + t2.Area;
                    double adj = top[i].Length * dir1.Length / area;
                    if (adj > 1) adj = 1;
                    angAdj = angAdj * adj;
                    if (angAdj < mac.SpeedMinCutting)
                        angAdj = mac.SpeedMinCutting;
                }
                // feed and feed2 start equal. Balance only works on feed; feed2 matters for the
                // final entry and the output points.
                binfo.Add(new BevAbrInfo(top[i], dir1, dir2, angAdj, angAdj, hi, lo, ac, dc, steps, quality)); // the speed angAdj is based on the angle sharpness at the start
                // at the end.
                if (i == top.Count - 1)
                {
                    // add twice the last point
                    SpeedInfo(mat, mac, quality, dir2.Length, out hi, out lo, out steps, out ac, out dc);
                    // After the last segment, an extra entry with no top arc is added, using the
                    // end thickness and a 90° angle, which AngleSpeed maps to the low feed. It
                    // gives SplitDivide a right-hand neighbour for the final segment.
                    angAdj = AngleSpeed(1.5707963267948966, lo, hi, 0.05235987755982989, 0.7853981633974483, -1, -1, -1);
                    binfo.Add(new BevAbrInfo(null, dir2, dir2, angAdj, angAdj, hi, lo, ac, dc, steps, quality)); // as we stop at the end - this won't get used
                }
            }

            // The first start feed and the final end feed are pinned to their low feeds, so
            // Balance ramps up from one and down to the other.
            binfo[0].feed = binfo[0].low;
            binfo[binfo.Count - 1].feed2 = binfo[binfo.Count - 1].low;
            // Balance only ever lowers feeds, so repeating it until nothing changes settles. The
            // limit of ten passes per entry bounds the loop.
            for (int iter = 0; iter < binfo.Count * 10; iter++)
            {
                if (!Balance(binfo))
                    break;
            }
            SmoothFeeds(binfo, "beforesplit.txt");
            // SplitAndDivide replaces each segment with ramp and constant pieces and leaves out
            // the extra final entry.
            binfo = SplitAndDivide(binfo, quality, mat, mac);
            SmoothFeeds(binfo, "aftersplit.txt");
            if (debug)
            {
                // Colour map for the debug plot: blue for the slowest piece, yellow midway, red
                // for the fastest.
                ColorMap cm = new ColorMap();
                cm.Add(0, Color.Blue);
                cm.Add(0.5, Color.Yellow);
                cm.Add(1, Color.Red);
                // The ratio below runs from 0 at the slowest feed to 1 at the fastest.
                double maxFeed = double.MinValue;
                double minFeed = double.MaxValue;
                foreach (BevAbrInfo b in binfo)
                {
                    if (b.feed < minFeed)
                        minFeed = b.feed;
                    if (b.feed > maxFeed)
                        maxFeed = b.feed;
                }
                double dist = 0;
                Poly2d apl = new Poly2d();
                Poly2d apl2 = new Poly2d();
                Poly2d feedln = new Poly2d();
                foreach (BevAbrInfo b in binfo)
                {
                    Color col = cm.Get((b.feed - minFeed) / (maxFeed - minFeed));
                    PlotArc3d(b.top, -ColorUtil.ColorToRGB(col));
                    // feedln is a step plot: each piece adds a flat run at its feed from its start
                    // distance to its end distance.
                    feedln.Add(dist, b.feed);
                    feedln.Add(dist + b.top.Length, b.feed);
                    Vector2d acc = new Vector2d(b.acc, b.high - b.low);
                    Vector2d dc = new Vector2d(b.dec, b.high - b.low);

                    acc.Length = 100; // plot 100mm
                    dc.Length = 100; // plot 100mm
                    if (b.top != null)
                    {
                        double len = b.top.Length;
                        // Twenty samples per piece, with thickness interpolated from dir1 to dir2,
                        // plot high in apl and low in apl2 on the same distance axis as feedln, so
                        // the three curves can be compared.
                        for (int i = 0; i < 20; i++)
                        {
                            double par = (double)i / 19;
                            double plen = dist + len * par;
                            Vector3d dr = b.top.InterpolateVectors(b.dir1, b.dir2, par);
                            double h, l, ac, de;
                            int steps;
                            SpeedInfo(mat, mac, b.Q, dr.Length, out h, out l, out steps, out ac, out de);
                            apl.Add(new Point2d(plen, h));
                            apl2.Add(new Point2d(plen, l));
                        }
                        dist += len;
                    }
                }
                CadAPI.AddPoly(apl, CadColor.Yellow);
                CadAPI.AddPoly(apl2, CadColor.Yellow);
                CadAPI.AddPoly(feedln, CadColor.Cyan);
            }
            outpts.Clear();
            foreach (BevAbrInfo bi in binfo)
            {
                // Each piece becomes a point at the start of its top arc, and negating dir1 turns
                // it back into CutDir. Arc pieces keep their midpoint as ArcPos, so the next point
                // reproduces the arc.
                PrepCut3d.Point3DVec p = new PrepCut3d.Point3DVec(bi.top.StartPoint, -bi.dir1, bi.feed, bi.feed2);
                if (!bi.top.Linear)
                    p.ArcPos = bi.top.MidPoint;
                outpts.Add(p);
            }
            // add end point
            if (binfo.Count > 0)
            {
                // The final point closes the last piece at its end point, with the end direction
                // and feed2 as both feeds.
                BevAbrInfo bi = binfo[binfo.Count - 1];
                outpts.Add(new PrepCut3d.Point3DVec(bi.top.EndPoint, -bi.dir2, bi.feed2, bi.feed2));
            }

            return outpts;
        }
        private void SmoothFeeds(List<BevAbrInfo> binfo, string fname)
        {
        }

        /// <summary>
        /// Looks for refitted arcs in a box reaching 0.11 on each side of the point. Returns the
        /// first hit, or null when there is none.
        /// </summary>
        private Arc3d GetArc(Point3d pt, GeometryGrid3d<Arc3d> agrid)
        {
            Extents3d ex = new Extents3d(pt,pt);
            ex.Offset(0.11);
            List<Arc3d> rs = agrid.Collect(ex);
            if (rs.Count > 0)
                return rs[0];
            return null;
        }

        /// <summary>
        /// Fits arcs to the flattened path with the given tolerance and stores them in a
        /// GeometryGrid3d covering the union of their extents, for GetArc lookups.
        /// </summary>
        private GeometryGrid3d<Arc3d> CalcArcGrid(Poly3d pl, double tol)
        {
            List<Arc3d> rs = ArcFit3d.Execute(pl, tol);
            Extents3d ext = new Extents3d();
            foreach (Arc3d a in rs)
                ext.Append(a.Extents);

            GeometryGrid3d<Arc3d> arcs = new GeometryGrid3d<Arc3d>(ext, 100);
            foreach (Arc3d a in rs)
                arcs.Add(a);

            return arcs;
        }
        /// <summary>
        /// Walks consecutive pairs of entries, so the extra final entry only serves as the
        /// right-hand neighbour and never appears in the result. pos is the distance along the top
        /// path at the start of binfo[i], which is the x origin SplitDivide works from.
        /// </summary>
        private List<BevAbrInfo> SplitAndDivide(List<BevAbrInfo> binfo, Quality quality, Material2 mat, Machine2 mac)
        {
            List<BevAbrInfo> res = new List<BevAbrInfo>();
            double pos = 0;
            for (int i=0; i < binfo.Count-1; i++)
            {
                List<BevAbrInfo> split = SplitDivide(binfo[i], binfo[i+1],binfo[i].Q, mat, mac, pos,false);
                // An empty split keeps the segment as it is.
                if (split.Count<=0)
                    res.Add(binfo[i]);
                else
                    res.AddRange(split);
                pos += binfo[i].top.Length;
            }

            return res;
        }

        /// <summary>
        /// Works in a plane with distance along the path as x and feed as y. From b1's start feed,
        /// one ramp rises by b1.high - b1.low over b1.acc. From b2's feed at the segment end,
        /// another ramp runs backwards, rising by b2.high - b2.low over b2.dec. Where the ramps
        /// meet, capped by the high-feed curve, decides how much of the segment accelerates, runs
        /// at high feed and decelerates. Pieces are returned in path order.
        /// </summary>
        private List<BevAbrInfo> SplitDivide(BevAbrInfo b1, BevAbrInfo b2, Quality quality, Material2 mat, Machine2 mac, double dist,  bool plot)
        {
            // if the feed does not go low enough at either end -> extend
            // if the feed does not go high enough at eithern end -> try other end -> else make too fast
            List<BevAbrInfo> res = new List<BevAbrInfo>();

            // deaal with corner first and see if this is an easy solution
            Vector2d acc1 = new Vector2d(b1.acc, b1.high - b1.low);
            // Example: a segment 20 long at dist 0, both end feeds 100, acc = dec = 10 and a rise
            // of 200 each; the ramps meet at x 10 with feed 300.
            Vector2d acc2 = new Vector2d(-b2.dec, b2.high - b2.low);
            Point2d p1 = new Point2d(dist, b1.feed);
            Point2d p2 = new Point2d(dist + b1.top.Length, b2.feed);
            Line2d acc1l = new Line2d(p1, p1 + acc1);
            Line2d acc2l = new Line2d(p2, p2 + acc2);
            if (plot)
            {
                CadAPI.AddLine(acc1l, CadColor.Green);
                CadAPI.AddLine(acc2l, CadColor.Magenta);
            }
            // Segments at or below MinLineLength keep their single feed.
            if (b1.top.Length <= mac.MinLineLength) // too short to avoid the straighten up
            {
                res.Add(b1);
                return res;
            }
            Point2d pt;
            if (!Intersect2d.RayRay(p1, acc1, p2, acc2, out pt))
            {
                // lines are parallel
                res.Add(b1);
                return res;
            }

            // Both ramps are trimmed to the crossing point, so each now ends where the other takes
            // over.
            acc1l.End = pt;
            acc2l.End = pt;

            // one of the ramps has no length - only the other ramp is needed
            if (acc1l.Length <= 1e-9 || acc2l.Length <= 1e-9)
            {
                // A ramp of no length means the crossing lies at its start, so only the other ramp
                // is divided. par is the fraction of the segment length where the crossing lies,
                // and a crossing outside the segment keeps the segment whole.
                if (acc1l.Length > 1e-9)
                {
                    double par = (acc1l.End.x - dist) / b1.top.Length;
                    if (par > 0)
                        res.AddRange(DivideAccDec(b1, 0, par, acc1l.Start.y, acc1l.End.y, (b1.high - b1.low) / b1.steps, mac.SpeedMode));
                    else
                        res.Add(b1);
                    return res;
                }
                if (acc2l.Length > 1e-9)
                {
                    double par = (acc2l.End.x - dist) / b1.top.Length;
                    if (par < 1)
                        res.AddRange(DivideAccDec(b1, par, 1, acc2l.End.y, acc2l.Start.y, (b2.high - b2.low) / b2.steps, mac.SpeedMode));
                    else
                        res.Add(b1);
                    return res;
                }
            }

            // calculate the speed profile at the top (level where we change from acc->dec (pt) 
            Poly2d fe = GetFeedPoly(b1, quality, mat, mac, dist);

            // find the intersections with the speedprofiles
            if (plot)
            {
                CadAPI.AddLine(acc1l, CadColor.Cyan);
                CadAPI.AddLine(acc2l, CadColor.Blue);
                CadAPI.AddPoly(fe, CadColor.Magenta);
            }
            // A ramp starting below the high feed is cut where it first meets the high curve. If
            // it starts at high already, or never meets the curve, it shrinks to its start point.
            if (b1.feed<b1.high) // if start speed equals top speed then either we go for full accelleration - or just an end - so 
            {
                // there is no need to check any conditions as we can go for full accelleration
                List<Point2d> pts = new List<Point2d>();
                if (Intersect2d.PolySegment(fe, acc1l, pts) > 0)
                {
                    acc1l.End = pts[0];
                }
                else
                {
                    // the speed profile is either all above or all below the ray line
                    acc1l.End = acc1l.Start;
                }
            }
            else
                    acc1l.End = acc1l.Start;

            if (b2.feed < b2.high) // if start speed equals top speed then either we go for full accelleration - or just an end - so 
            {
                List<Point2d> pts = new List<Point2d>();
                if (Intersect2d.PolySegment(fe, acc2l, pts) > 0)
                {
                    acc2l.End = pts[0];
                }
                else
                {
                    // the speed profile is either all above or all below the ray line
                    acc2l.End = acc2l.Start;
                }
            }
            else
                acc2l.End = acc2l.Start;

            // Ends closer than 3 in the distance/feed plane (both axes count) are merged at their
            // midpoint. Continuing the example with a high of 250, the ramps meet it at x 7.5 and
            // 12.5, which are 5 apart. The pieces are then acceleration from 0 to 0.375, high from
            // 0.375 to 0.625, and deceleration from 0.625 to 1.
            if (acc1l.End.Distance(acc2l.End)<3) // i.e. less than 3mm
            {
                Line2d midl = new Line2d(acc1l.End, acc2l.End);
                acc1l.End = midl.MidPoint;
                acc2l.End = midl.MidPoint;
            }
            // The acceleration piece spans from the segment start to the end of ramp 1. Its feed
            // step is b1's feed range divided by b1.steps.
            if (acc1l.Length>0)
            {
                // there is a line for acceleration
                double par = (acc1l.End.x - dist) / b1.top.Length;
                if (par > 0)
                    res.AddRange(DivideAccDec(b1, 0, par, acc1l.Start.y, acc1l.End.y, (b1.high - b1.low) / b1.steps, mac.SpeedMode));
            }
            // Any gap left between the two ramp ends runs at the high feed through DivideHigh.
            if (acc1l.End.Distance(acc2l.End) > 0) // we have some high speed
            {
                double par1 = (acc1l.End.x - dist) / b1.top.Length;
                double par2 = (acc2l.End.x - dist) / b1.top.Length;
                res.AddRange(DivideHigh(b1, par1, par2, quality, mat, mac));
            }
            // The deceleration piece runs from the end of ramp 2 to the segment end, stepping
            // feeds from the ramp end down to b2's feed using b2's step size.
            if (acc2l.Length > 0)
            {
                // there is a line for acceleration
                double par = (acc2l.End.x - dist) / b1.top.Length;
                if (par < 1)
                    res.AddRange(DivideAccDec(b1, par, 1, acc2l.End.y, acc2l.Start.y, (b2.high - b2.low) / b2.steps, mac.SpeedMode));
            }
            // A lone piece faster than both end feeds cannot be reached by ramping, so the segment
            // is kept as it was.
            if (res.Count == 1 && res[0].feed > b1.feed && res[0].feed > b2.feed)
            {
                // this is a per definition acceleration - but not possible
                res.Clear();
                res.Add(b1);
            }
            return res;
        }

        /// <summary>
        /// Takes the part of b1's arc between par1 and par2 and starts it at the high feed for the
        /// thickness at par1. DivideRecursive then splits it until the high feed is nearly constant
        /// on each piece, and the pieces come back in path order.
        /// </summary>
        private List<BevAbrInfo> DivideHigh(BevAbrInfo b1,double par1, double par2, Quality quality, Material2 mat, Machine2 mac)
        {
            LinkedList<BevAbrInfo> res = new LinkedList<BevAbrInfo>();
            Arc3d a = b1.top.Split(par1, par2);

            Vector3d d1 = b1.top.InterpolateVectors(b1.dir1, b1.dir2, par1);
            Vector3d d2 = b1.top.InterpolateVectors(b1.dir1, b1.dir2, par2);
            double h, l;
            int s;
            double acc;
            double dec;
            SpeedInfo(mat, mac, quality, d1.Length, out h, out l, out s, out acc, out dec);

            var ne = res.AddLast(new BevAbrInfo(a, d1, d2, h, h, h, l, acc, dec, s, quality));

            DivideRecursive(res, ne, quality, mat, mac);
            return res.ToList();
        }

        /// <summary>
        /// Compares the high feed at both ends of the piece. If they differ by more than the
        /// smaller feed step (high minus low over steps), the piece is halved and both halves are
        /// checked again. The first half keeps node n and the second is inserted after it.
        /// Otherwise the piece gets the smaller of the two highs. Example: highs of 300 and 260
        /// with a step of 50 give no split and a feed of 260.
        /// </summary>
        private void DivideRecursive(LinkedList<BevAbrInfo> res, LinkedListNode<BevAbrInfo> n, Quality quality, Material2 mat, Machine2 mac)
        {
            BevAbrInfo b = n.Value;
            double h1, lo1, ac1, dc1;
            int s1;
            SpeedInfo(mat, mac, quality, b.dir1.Length, out h1, out lo1, out s1, out ac1, out dc1);
            double h2, lo2, ac2, dc2;
            int s2;
            SpeedInfo(mat, mac, quality, b.dir2.Length, out h2, out lo2 , out s2, out ac2, out dc2);

            double steps1 = (h1 - lo1) / s1;
            double steps2 = (h2 - lo2) / s2;
            double minsteps = Math.Min(steps1,steps2);

            if (Math.Abs(h1-h2) > minsteps)
            {
                // as they are too far away - we will need to split them - to get within the sensor range of each other
                Arc3d aa, ab;
                b.top.Split(0.5, out aa, out ab);
                Vector3d d = b.top.InterpolateVectors(b.dir1, b.dir2, 0.5);
                double hh, ll, acc, dec;
                int steps;
                SpeedInfo(mat, mac, quality, d.Length, out hh, out ll, out steps, out acc, out dec);
                // Each half's feed is limited by the high at the midpoint and at its own end. The
                // new half starts with the midpoint direction, so the halves meet with the same
                // thickness.
                BevAbrInfo nw = new BevAbrInfo(ab, d, b.dir2, Math.Min(hh, h2), Math.Min(hh, h2), hh, ll, acc, dec, steps, quality);
                b.dir2 = new Vector3d(d);
                b.top = aa;
                b.feed = b.feed2 = Math.Min(hh, h1);
                var ne2 = res.AddAfter(n, nw);
                DivideRecursive(res, n, quality, mat, mac);
                DivideRecursive(res, ne2, quality, mat, mac);
            }
            else
                // apply proposed feed to line
                b.feed = b.feed2 = Math.Min(h1, h2);

        }

        /// <summary>
        /// Cuts the part of b's arc between par1 and par2 into equal pieces, one per feed step df
        /// between f1 and f2, with at least one piece. Each piece keeps b's limits and takes the
        /// lower feed of its two ends. Example: f1 100, f2 300 and df 50 give four pieces at 100,
        /// 150, 200 and 250; a fall from 300 to 100 gives 250, 200, 150 and 100.
        /// </summary>
        private List<BevAbrInfo> DivideAccDec(BevAbrInfo b,double par1, double par2, double f1, double f2, double df, SpeedMode speed)
        {
            List<BevAbrInfo> bs = new List<BevAbrInfo>();
            Arc3d a = b.top.Split(par1, par2);
            Vector3d d1 = b.top.InterpolateVectors(b.dir1, b.dir2, par1);
            Vector3d d2 = b.top.InterpolateVectors(b.dir1, b.dir2, par2);
            double fd = (f2 - f1);
            // The 1e-6 keeps a quotient that lands just under a whole number from rounding down a
            // step.
            int steps = (int)Math.Round(Math.Abs(fd) / df + 1e-6);
            if (steps < 1) steps = 1;
            for (int i = 0; i < steps; i++)
            {
                // p1 and p2 are fractions of the sub-arc a, not of b.top.
                double p1 = (double)i / steps;
                double p2 = (double)(i + 1) / steps;
                Vector3d ds1 = a.InterpolateVectors(d1, d2, p1);
                Vector3d ds2 = a.InterpolateVectors(d1, d2, p2);
                double pf1 = f1 + (f2 - f1) * p1, pf2 = f1 + (f2 - f1) * p2;
                Arc3d sub = a.Split(p1, p2);
                bs.Add(new BevAbrInfo(sub, ds1, ds2, fd < 0 ? pf2 : pf1, fd < 0 ? pf2 : pf1, b.high, b.low, b.acc, b.dec, b.steps, b.Q));
            }
            return bs;
        }

        /// <summary>
        /// Samples the high feed at 20 evenly spaced points along b1, with x running from dist to
        /// dist plus the arc length and thickness interpolated from dir1 to dir2. SplitDivide cuts
        /// its ramps against this curve.
        /// </summary>
        private Poly2d GetFeedPoly(BevAbrInfo b1,Quality quality, Material2 mat, Machine2 mac, double dist)
        {
            Poly2d pl = new Poly2d();
            double len = b1.top.Length;
            for (int i = 0; i < 20; i++)
            {
                double param = (double)i / 19;
                double asum = dist + len * param;
                Vector3d dir = b1.top.InterpolateVectors(b1.dir1, b1.dir2, param);
                double h1, l1, acc, dec;
                int steps;
                SpeedInfo(mat, mac, quality, dir.Length, out h1, out l1, out steps, out acc, out dec);
                pl.Add(new Point2d(asum, h1));
            }
            return pl;
        }
        /// <summary>
        /// In one pass, each entry may lower its left and right neighbours. Returns true if any
        /// feed was lowered.
        /// </summary>
        private bool Balance(List<BevAbrInfo> l)
        {
            bool act = false;
            for (int i = 0; i < l.Count; i++)
            {
                if (i > 0 && l[i].ModifyPrev(l[i - 1]))
                    act = true;
                if (i < l.Count - 1 && l[i].ModifyNext(l[i + 1]))
                    act = true;
            }
            return act;
        }

        /// <summary>
        /// Draws the arc flattened at 0.01 tolerance as a 2D polyline in XY, dropping Z.
        /// </summary>
        private void PlotArc3d(Arc3d a, int col)
        {
            Poly3d plp = a.Flatten(0.01, FlattenMode.MinChord);
            Poly2d pl = new Poly2d();
            for (int i = 0; i < plp.NodeCount; i++)
                pl.Add(new Point2d(plp[i].x, plp[i].y));
            CadAPI.AddPoly(pl, col);

        }
        /// <summary>
        /// Writes one constant feed per point, changing the points in place, from the selected
        /// thickness's value for the machine type. A NoSpeed machine is switched to FixedSpeed on
        /// the Machine2 object itself. For lasers, a point's quality overrides the current one and
        /// carries forward, as in Calc. Qualities with no match, and unlisted machine types, leave
        /// the feed as it was.
        /// </summary>
        private static List<PrepCut3d.Point3DVec> FixedSpeed(Material2 mat, Machine2 mac, Quality quality, List<PrepCut3d.Point3DVec> points)
        {
            foreach (PrepCut3d.Point3DVec pt in points)
            {
                if (mac.SpeedMode == SpeedMode.NoSpeed)
                    mac.SpeedMode = SpeedMode.FixedSpeed;
                if (mac.Type == MachineType.AWJ)
                    pt.Feed = pt.Feed2 = mat.SelectedThickness.AWJFixedSpeed;
                else if (mac.Type == MachineType.WATER)
                    pt.Feed = pt.Feed2 = mat.SelectedThickness.WaterCuttingSpeed;
                else if (mac.Type == MachineType.PLASMA)
                    pt.Feed = pt.Feed2 = mat.SelectedThickness.PlasmaCuttingSpeed;
                else if (mac.Type == MachineType.GAS)
                    pt.Feed = pt.Feed2 = mat.SelectedThickness.OxyfuelCuttingSpeed;
                else if (mac.Type == MachineType.LASER)
                {
                    if (pt.Q != Quality.None)
                        quality = pt.Q;
                    if (quality == Quality.XRough)
                        pt.Feed = pt.Feed2 = mat.SelectedThickness.LaserCuttingSpeedXFast;
                    else if (quality == Quality.Rough)
                        pt.Feed = pt.Feed2 = mat.SelectedThickness.LaserCuttingSpeedFast;
                    else if (quality == Quality.Medium)
                        pt.Feed = pt.Feed2 = mat.SelectedThickness.LaserCuttingSpeedMedium;
                    else if (quality == Quality.Fine)
                        pt.Feed = pt.Feed2 = mat.SelectedThickness.LaserCuttingSpeedSlow;
                    else if (quality == Quality.XFine)
                        pt.Feed = pt.Feed2 = mat.SelectedThickness.LaserCuttingSpeedXSlow;
                }

            }
            return points;
        }

        // t is the distance we got to do the turn
        // r is the radius of the turn that we want to make
        private double AngleSpeed(double v, double l, double h, double v1, double v2, double t, double r, double sweepangle)
        {
            double res = 0;
            // >= v2 sharp turn - low feed
            if (v >= v2)
                res = l;
            // <= v1 almost straight - high feed
            else if (v <= v1)
                res = h;
            // else we are somewhere inbetween
            else
                res = l + (h - l) * (1 - (v - v1) / (v2 - v1));

            if (r > 0 && r < t && sweepangle > 0.05235987755982989)
                res = Math.Min(res, l + r / t * (h - l));

            // sanity checks
            if (res < l)
                res = l;
            if (res > h)
                res = h;

            return res;
        }

        /// <summary>
        /// Angle between the polyline tangents at the point closest to pt and at dpar further
        /// along, with both parameters clamped to 0..1.
        /// </summary>
        private double GetTurnAngle(Poly3d pl, Point3d pt, double dpar)
        {
            // get angle of each tangent
            double par = pl.Param(pl.ClosestPoint(pt));
            double par1 = par + dpar;
            par = DALVEREX.Genamo.Calc.Clamp(par, 0, 1);
            par1 = DALVEREX.Genamo.Calc.Clamp(par1, 0, 1);
            Vector3d t1 = pl.Tangent(par);
            Vector3d t2 = pl.Tangent(par1);
            return t1.Angle(t2);
        }

        /// <summary>
        /// Angle between the end tangent of the nearest arc before pos and the start tangent of the
        /// first arc from pos on, skipping arcs 1e-6 long or shorter. When no such arc exists, the
        /// unit x vector is used, which is always the case for the end tangent at pos 0.
        /// </summary>
        private double GetTurnAngle(List<Arc3d> top, int pos)
        {
            // start tangent: start of arc[pos]

            // end tangent: end of arc[pos-1]
            Vector3d et = EndTangent(top, pos);
            Vector3d st = StartTangent(top, pos);
            return et.Angle(st);
        }
        private Vector3d StartTangent(List<Arc3d> top, int pos)
        {
            for (int i = pos; i < top.Count; i++)
            {
                Arc3d a = top[i];
                if (a.Length > 1e-6)
                {
                    return a.Tangent(0); // get start tangent
                }
            }
            return new Vector3d(1, 0, 0);
        }
        private Vector3d EndTangent(List<Arc3d> top, int pos)
        {
            for (int i = pos - 1; i >= 0; i--)
            {
                Arc3d a = top[i];
                if (a.Length > 1e-6)
                {
                    return a.Tangent(1); // get end tangent
                }
            }
            return new Vector3d(1, 0, 0);
        }
        /// <summary>
        /// Cutting-speed model: the speed rises with machinability, the abrasive quality value, the
        /// effective pressure (AWJPressure minus AWJPressureLoss, times 0.1) and the water flow
        /// derived from the orifice and pressure. It falls as qual and thickness grow, and the
        /// thickness exponent itself grows with thickness. s is abrasive flow over water flow times
        /// 1000. The result is multiplied by 60 and the machine's speed factor.
        /// </summary>
        private double FeedRate(Machine2 mac, Material2 mat, double qual, double thick)
        {

            double oP = (mac.AWJPressure - mac.AWJPressureLoss) * 0.1;
            double abr = mac.AWJAbrasiveFlow;
            double machinability = mat.Machinability;
            double pAbr = mac.AWJAbrasiveQuality.Value;
            double OriD = mac.AWJOrifice;
            double vwater = 1.475 * OriD * OriD * Math.Sqrt(oP);
            double s = abr / (vwater * 1000);
            double num = Math.Pow(machinability, 1.15) * Math.Pow(pAbr, 1.15) * Math.Pow(oP, 1.25) * Math.Pow(vwater, 0.842) * Math.Pow(s, 10.406 * s * s - 4.9 * s + 0.5);
            double den = 6880 * Math.Pow(qual, 1.15) * Math.Pow(thick, 0.8817 * Math.Pow(thick, 0.0715));
            return (num / den) * 60 * mac.GetAWJSpeedFactor(); // convert to mm/min
        }

        /// <summary>
        /// high comes from FeedRate at the quality's AWJ value; low comes from that value plus lss,
        /// which grows linearly with thickness (3 - 15/7 + thickness/7, about 3.71 at 20). Both are
        /// capped at SpeedMaxCutting. low is kept at or below high and raised to SpeedMinCutting
        /// where high allows, and zero is replaced by 1. acc and dec scale thickness by a
        /// per-quality factor (20 × 0.15 gives 3), and steps is that value rounded up and clamped
        /// to 2..8.
        /// </summary>
        private void SpeedInfo(Material2 mat, Machine2 mac, Quality q, double thickness, out double high, out double low, out int steps, out double acc, out double dec)
        {
            /*
              <Rough>0.2</Rough>
              <Medium>0.175</Medium>
              <Fine>0.15</Fine>
              <XFine>0.125</XFine>
              <XXFine>0.10</XXFine>
             */
            List<double> acc_val = new List<double>();
            acc_val.Add(0.2);
            acc_val.Add(0.175);
            acc_val.Add(0.15);
            acc_val.Add(0.125);
            acc_val.Add(0.1);
            double qu = Material2.AWJQuality(q, true);
            double th = 15;
            double alpha = 3;
            double IntHigh = 8;
            double LowHigh = 50;
            double asy = (LowHigh - th) / (IntHigh - alpha);
            double lss = alpha - th / asy + thickness / asy;
            if (lss < 0)
                lss = 0;

            high = FeedRate(mac, mat, qu, thickness);
            low = FeedRate(mac, mat, qu + lss, thickness);

            // limit feed to material
            high = Math.Min(high, mac.SpeedMaxCutting);
            low = Math.Min(low, high);
            if (low < mac.SpeedMinCutting)
                low = Math.Min(mac.SpeedMinCutting, high);

            if (low == 0)
                low = 1;

            if (high == 0)
                high = 1;

            // The factor is picked by the integer value of q.
            double acc_dec = acc_val[(int)q];
            steps = (int)Math.Ceiling(thickness * acc_dec);
            if (steps < 2)
                steps = 2;
            if (steps > 8)
                steps = 8;
            acc = thickness * acc_dec;
            dec = thickness * acc_dec;
        }
        /// <summary>
        /// Per-segment record used by Balance and the splitting code. high and low bound the feed
        /// for this thickness. acc and dec are the distances over which the feed may change by high
        /// - low, and steps is how many feed levels a ramp uses. feed and feed2 become the output
        /// point's Feed and Feed2, and top is null only for the extra final entry.
        /// </summary>
        internal class BevAbrInfo
        {
            // speeds

            public Arc3d top; // the arc we are talking about - 3d coordinates, not to be changed
            public Vector3d dir1; // only 2d components are relevant
            public Vector3d dir2; // only 2d components are relevant

            public double high;   // high feed speed (Hi)
            public double low;   // low feed speed 
            public double acc;   // acceleration distance
            public double dec;   // deceleration distance
            public double feed;
            public double feed2;
            public int steps;
            public Quality Q;
            public BevAbrInfo(Arc3d top, Vector3d dir1, Vector3d dir2, double feed, double feed2, double high, double low, double acc, double dec, int steps,Quality q)
            {
                this.Q = q;
                // New Arc3d and Vector3d objects are made from the arguments, so entries do not
                // share these objects with the caller.
                if (top != null)
                    this.top = new Arc3d(top);
                this.dir1 = new Vector3d(dir1);
                this.dir2 = new Vector3d(dir2);
                this.feed = feed;
                this.feed2 = feed2;
                this.high = high;
                this.low = low;
                this.acc = acc;
                this.dec = dec;
                this.steps = steps;
            }

            /// <summary>
            /// Called on the later entry with the previous one. If the previous entry is faster,
            /// its feed is lowered to what can come down to this feed across the previous arc's
            /// length, at slope (high - low)/dec and capped at high. Example: feed 100, low 100,
            /// high 300, dec 5 and a previous arc 2 long allow 180, so a previous feed of 250
            /// becomes 180.
            /// </summary>
            public bool ModifyPrev(BevAbrInfo b)
            {
                if (b.feed > feed)
                {
                    double f = GetFeed(b.top.Length, feed, low, high, dec);
                    if (f > high)
                        f = high;
                    if (f < b.feed)
                    {
                        b.feed = f;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// The same rule forwards: if the next entry is faster, its feed is lowered to this
            /// feed plus the rise allowed over this arc's length using this entry's acc.
            /// </summary>
            public bool ModifyNext(BevAbrInfo b)
            {
                if (b.feed > feed)
                {
                    double f = GetFeed(top.Length, feed, low, high, acc);
                    if (f > high)
                        f = high;
                    if (f < b.feed)
                    {
                        b.feed = f;
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Builds the ramp line from (0, f) rising by high - low over fdist, and reads it at
            /// distance d through Calc.GetY.
            /// </summary>
            public double GetFeed(double d, double f, double low,double high, double fdist)
            {
                Vector2d acc = new Vector2d(fdist, high - low);
                Point2d p3 = new Point2d(0, f);
                Point2d p4 = p3 + acc;
                return DALVEREX.Genamo.Calc.GetY(p3, p4, d);
            }

            /// <summary>
            /// The extra final entry has no arc, so it prints as Last.
            /// </summary>
            public override string ToString()
            {
                if (top == null)
                    return "Last: " + feed;
                return top.Length + ": " + feed;
            }

        }

    }
}
