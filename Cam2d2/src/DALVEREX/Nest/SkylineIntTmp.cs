/*
 * Builds the upper envelope (skyline) of a set of integer line segments, seen from above in a
 * frame rotated by a given angle, and holds the per-sheet and whole-run scores used to rank
 * nesting results. SkylineIntTmp takes segments through Add, which rotates them and tracks their
 * extent. Compute then sorts them, lays a flat baseline below them, merges each edge into a
 * linked-list skyline with InsertEdge and rotates the result back into a point chain.
 * NFPSSheetResult accumulates placed part variants and utilization for one sheet, and
 * NFPSTotalResult sums a sequence of sheet results and averages their utilizations. Both result
 * classes implement CompareTo so that sorting puts results that nest every part first, followed by
 * the better scores.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.Nest
{
    /// <summary>
    /// All stored segments and the left/right/bot extent are in the rotated frame; edges added
    /// after Compute only show up in a later Compute call.
    /// </summary>
    public class SkylineIntTmp
    {
        double ang;
        /// <summary>
        /// cs/si rotate by ang; csb/sib rotate by -ang, which undoes it (csb equals cs and sib
        /// equals -si).
        /// </summary>
        double cs; // rot
        double si;
        double csb; // back rot
        double sib;
        /// <summary>
        /// These start at opposite extremes so the first added segment sets them: left/right become
        /// the X range and bot the lowest Y of all rotated endpoints.
        /// </summary>
        long left = long.MaxValue;
        long right = long.MinValue;
        long bot = long.MaxValue;
        public SkylineIntTmp(double ang)
        {
            this.ang = ang;
            cs = Math.Cos(ang);
            si = Math.Sin(ang);
            csb = Math.Cos(-ang);
            sib = Math.Sin(-ang);
        }

        // ******* rotate

        void Rotate(ref Clipper.IntPoint p)
        {
            // Counterclockwise rotation by ang, e.g. a quarter turn maps (1,0) to (0,1); results
            // are rounded to integers, so a rotate and rotate-back round trip can be off by one
            // unit.
            double xrot = p.X * cs - p.Y * si;
            double yrot = p.Y * cs + p.X * si;
            p.X = Round(xrot);
            p.Y = Round(yrot);
        }
        void RotateBack(ref Clipper.IntPoint p)
        {
            double xrot = p.X * csb - p.Y * sib;
            double yrot = p.Y * csb + p.X * sib;
            p.X = Round(xrot);
            p.Y = Round(yrot);
        }

        List<Pair<Clipper.IntPoint, Clipper.IntPoint>> lines = new List<Pair<Clipper.IntPoint, Clipper.IntPoint>>();
        long Round(double value)
        {
            // Rounds half away from zero: 2.5 gives 3, -2.5 gives -3, -2.4 gives -2.
            return value < 0 ? (long)(value - 0.5) : (long)(value + 0.5);
        }
        public void Add(Clipper.IntPoint pa, Clipper.IntPoint pb)
        {
            Clipper.IntPoint a = new Clipper.IntPoint(pa);
            Clipper.IntPoint b = new Clipper.IntPoint(pb);
            Rotate(ref a);
            Rotate(ref b);

            // A segment that is vertical in the rotated frame adds nothing to a height profile
            // over X, so it is dropped and does not widen the extent.
            if (a.X == b.X)
                return;

            Pair<Clipper.IntPoint, Clipper.IntPoint> l = new Pair<Clipper.IntPoint, Clipper.IntPoint>();
            // Each segment is stored left to right so First.X < Second.X, which the sort in
            // Compute and the walk in InsertEdge rely on.
            if (a.X > b.X)
            {
                l.First = b;
                l.Second = a;
            }
            else
            {
                l.First = a;
                l.Second = b;
            }
            // find bb
            if (a.X < left)
                left = a.X;
            if (b.X < left)
                left = b.X;

            if (a.X > right)
                right = a.X;
            if (b.X > right)
                right = b.X;

            // bot is the lowest Y; Compute places the baseline one unit under it so every edge
            // lies above the baseline.
            if (a.Y < bot)
                bot = a.Y;
            if (b.Y < bot)
                bot = b.Y;

            lines.Add(l);
        }
        public List<Clipper.IntPoint> Compute()
        {
            // With no edges, an empty chain is returned rather than a lone baseline.
            if (lines.Count <= 0)
                return new List<Clipper.IntPoint>();
            // Sorting by left end X merges the edges left to right.
            lines.Sort((a, b) => { return a.First.X.CompareTo(b.First.X); });
            LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>> list = new LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>>();
            // E.g. edges spanning X 0..100 with lowest Y 20 give a baseline (0,19)-(100,19), which
            // spans every edge and sits below all of them.
            list.AddLast(new Pair<Clipper.IntPoint, Clipper.IntPoint>(new Clipper.IntPoint(left, bot - 1), new Clipper.IntPoint(right, bot - 1)));
            foreach (Pair<Clipper.IntPoint, Clipper.IntPoint> p in lines)
                InsertEdge(p.First, p.Second, list);
            List<Clipper.IntPoint> res = new List<Clipper.IntPoint>();
            foreach (Pair<Clipper.IntPoint, Clipper.IntPoint> l in list)
            {
                Clipper.IntPoint s = new Clipper.IntPoint(l.First);
                Clipper.IntPoint e = new Clipper.IntPoint(l.Second);
                RotateBack(ref s);
                RotateBack(ref e);
                // Adjacent skyline segments share an end point, so the start is added only when it
                // differs from the last point, turning the segments into one chain.
                if (res.Count <= 0 || (res[res.Count - 1].X != s.X || res[res.Count - 1].Y != s.Y))
                    res.Add(s);
                res.Add(e);
            }
            return res;
        }

        /// <summary>
        /// Draws each skyline segment as a CAD line in color col, converting integer units back to
        /// drawing units by dividing by ClipperBoolean.scale.
        /// </summary>
        List<LinkListNode<Entity>> PlotSkyline(LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>> skyline, int col)
        {
            List<LinkListNode<Entity>> ret = new List<LinkListNode<Entity>>();
            foreach (Pair<Clipper.IntPoint, Clipper.IntPoint> i in skyline)
                ret.Add(CadAPI.AddLine(new Line2d(i.First.X / ClipperBoolean.scale, i.First.Y / ClipperBoolean.scale, i.Second.X / ClipperBoolean.scale, i.Second.Y / ClipperBoolean.scale), col));
            return ret;
        }
        long GetY(Clipper.IntPoint a, Clipper.IntPoint b, long x)
        {
            long dx = b.X - a.X;
            long dy = b.Y - a.Y;
            // Y on the line through a and b at x, as (x - a.X) * dy / dx + a.Y rounded; e.g.
            // a=(0,0), b=(10,5), x=4 gives 4 / 2 = 2. Vertical or horizontal lines return a.Y, and
            // x outside a..b extrapolates.
            return dx == 0 ? a.Y : (dy == 0 ? a.Y : Round((x - a.X) / ((double)dx / (double)dy)) + a.Y);
        }
        /// <summary>
        /// Merges edge p1-p2 into the skyline, keeping the higher of the two at every X. Each pass
        /// clips the edge at the end of the current skyline segment, replaces the parts of that
        /// segment the piece rises above, and continues with the rest of the edge on the following
        /// segment.
        /// </summary>
        void InsertEdge(Clipper.IntPoint p1, Clipper.IntPoint p2, LinkList<Pair<Clipper.IntPoint, Clipper.IntPoint>> skyline)
        {
            // The walk goes back from the end to the last segment starting at or left of p1.X,
            // with the first segment as fallback.
            LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> node = skyline.Last;
            //first find the node p1 is under, its the first one where p1 ends to the right of
            while (node != skyline.First)
            {
                Clipper.IntPoint s = node.Data.First;
                if (p1.X >= s.X) // if p1 is to the right of the top point (or equal) of the line, continue 
                    break;
                node = node.Prev;
            }
            //check for the proper skyline edge
            while (node != null)
            {
                // When the last piece is done, p1 takes the old p2, so this check also ends the
                // loop normally.
                if (p1.X == p2.X)
                    break; // end if line is vertical
                // skyline segment
                Clipper.IntPoint skyseg_p1 = node.Data.First;
                Clipper.IntPoint skyseg_p2 = node.Data.Second;
                if (skyseg_p1.X >= p2.X) // if skyline segment starts at x to the right of the line end, end of skyline
                    break;
                // cut the skyline segment to match
                Clipper.IntPoint tp2 = new Clipper.IntPoint(p2);
                Clipper.IntPoint extrase = new Clipper.IntPoint(p2);//the extra part of the edge that sticks out past the end of the skyline
                // When the edge runs past this segment, it is clipped at skyseg_p2.X: tp2 holds
                // the clipped end and extrase the original end. E.g. edge (0,10)-(20,30) over a
                // segment ending at X 5 becomes (0,10)-(5,15), leaving (5,15)-(20,30) for the next
                // pass. Otherwise tp2 and extrase both equal p2, so the next pass stops.
                if (p2.X > skyseg_p2.X)
                {
                    extrase = new Clipper.IntPoint(p2.X, p2.Y);
                    p2.Y = GetY(p1, p2, skyseg_p2.X);
                    p2.X = skyseg_p2.X;
                    tp2 = new Clipper.IntPoint(p2.X, p2.Y);
                }
                // get heights
                Clipper.IntPoint sp1 = new Clipper.IntPoint(p1.X, GetY(skyseg_p1, skyseg_p2, p1.X));
                Clipper.IntPoint sp2 = new Clipper.IntPoint(p2.X, GetY(skyseg_p1, skyseg_p2, p2.X));
                long h1 = p1.Y - sp1.Y;
                long h2 = p2.Y - sp2.Y;
                // Zero counts as above, so a piece lying exactly on the skyline replaces it.
                if (h1 >= 0 && h2 >= 0)
                {
                    // p1 and p2 are above skyline
                    node = skyline.Erase(node);
                    LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> tlin = node;
                    if (sp2.X != skyseg_p2.X)
                        node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(sp2, skyseg_p2));
                    if (p1.X != p2.X)
                        node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(p1, p2));
                    if (skyseg_p1.X != sp1.X)
                        node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(skyseg_p1, sp1));
                    p1 = tp2;
                    p2 = extrase;
                    // The walk resumes at tlin, the node Erase returned, with the remaining piece
                    // starting at tp2.
                    node = tlin;
                }
                else if (h1 <= 0 && h2 <= 0)
                {
                    // p1 and p2 are under skyline
                    node = node.Next;
                    p1 = tp2;
                    p2 = extrase;
                }
                else
                {
                    // one above and one under
                    Clipper.IntPoint pt;
                    // When SegmentSegment reports no crossing, the piece is handled like one lying
                    // under the skyline.
                    if (!Intersect(p1, p2, skyseg_p1, skyseg_p2, out pt))
                    {
                        node = node.Next;
                        p1 = tp2;
                        p2 = extrase;
                    }
                    else
                    {
                        // Starting above and ending below, the edge wins from p1 to pt, giving
                        // skyline up to sp1, then edge p1-pt, then skyline from pt to the segment
                        // end.
                        if (h1 > 0)
                        {
                            node = skyline.Erase(node);
                            LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> tlin = node;
                            if (pt.X != skyseg_p2.X)
                                node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(pt, skyseg_p2));
                            if (p1.X != pt.X)
                                node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(p1, pt));
                            if (skyseg_p1.X != sp1.X)
                                node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(skyseg_p1, sp1));
                            p1 = tp2;
                            p2 = extrase;
                            node = tlin;
                        }
                        else
                        {
                            // Starting below and ending above, the result is skyline up to pt,
                            // then edge pt-p2, then skyline from sp2 on.
                            node = skyline.Erase(node);
                            LinkListNode<Pair<Clipper.IntPoint, Clipper.IntPoint>> tlin = node;
                            if (sp2.X != skyseg_p2.X)
                                node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(sp2, skyseg_p2));
                            if (pt.X != p2.X)
                                node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(pt, p2));
                            if (skyseg_p1.X != pt.X)
                                node = skyline.Insert(node, new Pair<Clipper.IntPoint, Clipper.IntPoint>(skyseg_p1, pt));
                            p1 = tp2;
                            p2 = extrase;
                            node = tlin;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Intersects the two segments in drawing units via Intersect2d.SegmentSegment and scales
        /// the crossing back to rounded integer units.
        /// </summary>
        bool Intersect(Clipper.IntPoint l1p1, Clipper.IntPoint l1p2, Clipper.IntPoint l2p1, Clipper.IntPoint l2p2, out Clipper.IntPoint pt)
        {
            pt = new Clipper.IntPoint();
            Line2d l1 = new Line2d(l1p1.X / ClipperBoolean.scale, l1p1.Y / ClipperBoolean.scale, l1p2.X / ClipperBoolean.scale, l1p2.Y / ClipperBoolean.scale);
            Line2d l2 = new Line2d(l2p1.X / ClipperBoolean.scale, l2p1.Y / ClipperBoolean.scale, l2p2.X / ClipperBoolean.scale, l2p2.Y / ClipperBoolean.scale);
            Point2d p;
            if (Intersect2d.SegmentSegment(l1, l2, out p))
            {
                pt = new Clipper.IntPoint(Round(p.x * ClipperBoolean.scale), Round(p.y * ClipperBoolean.scale));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parametric crossing on the integer coordinates: den is zero for parallel lines, uaa and
        /// ubb are positions along the first and second segment and must both lie in 0..1, and the
        /// point is l1p1 + uaa * (l1p2 - l1p1), rounded.
        /// </summary>
        bool IntersectOld(Clipper.IntPoint l1p1, Clipper.IntPoint l1p2, Clipper.IntPoint l2p1, Clipper.IntPoint l2p2, out Clipper.IntPoint pt)
        {
            pt = new Clipper.IntPoint();
            long den =
                    l1p1.X * (l2p2.Y - l2p1.Y) +
                    l1p2.X * (l2p1.Y - l2p2.Y) +
                    l2p2.X * (l1p2.Y - l1p1.Y) +
                    l2p1.X * (l1p1.Y - l1p2.Y);
            if (Math.Abs(den) > 0)
            {
                double uaa =
                    (l1p1.X * (l2p2.Y - l2p1.Y) +
                     l2p1.X * (l1p1.Y - l2p2.Y) +
                     l2p2.X * (l2p1.Y - l1p1.Y)) / (double)den;
                if (uaa >= 0 && uaa <= 1)
                {
                    double ubb =
                        -(l1p1.X * (l2p1.Y - l1p2.Y) +
                         l1p2.X * (l1p1.Y - l2p1.Y) +
                         l2p1.X * (l1p2.Y - l1p1.Y)) / (double)den;
                    if (ubb >= 0 && ubb <= 1)
                    {
                        pt = new Clipper.IntPoint(l1p1.X + Round(uaa * (l1p2.X - l1p1.X)), l1p1.Y + Round(uaa * (l1p2.Y - l1p1.Y)));
                        return true;
                    }
                }
            }
            return false;
        }
    }
    public class NFPSSheetResult : IComparable
    {
        public int Idx = -1;
        public Extents2d Extents;
        public int Count;
        public int FillerCount;
        public double Util;
        public double SheetUtil;
        public double Area;
        public double NestedArea;
        public List<NFPSVariant> Parts = new List<NFPSVariant>();
        public double Height;
        public Matrix2d SheetMatrix;

        public int TotalParts;
        public NFPSSheetResult(int idx, double area, Extents2d bb, Matrix2d sm, int totalparts)
        {
            this.Idx = idx;
            this.Area = area;
            this.Extents = bb;
            this.SheetMatrix = sm;
            this.TotalParts = totalparts;
        }
        /// <summary>
        /// A non-filler variant counts v.tools parts and adds v.part.area * v.tools to NestedArea.
        /// E.g. 3 tools of a 10-unit part on a 100-unit sheet give a SheetUtil of 0.3. Filler
        /// variants only add to FillerCount.
        /// </summary>
        public void Add(NFPSVariant v, bool filler)
        {
            Parts.Add(v);
            if (!filler)
            {
                Count += v.tools;
                NestedArea += v.part.area * v.tools;
                SheetUtil = NestedArea / Area;
            }
            else
                FillerCount += v.tools;
        }
        public void SetHeight(double h)
        {
            this.Height = h;
            // Util is the nested area over the used box Extents.Width × Height, so this is
            // meaningful after parts are added; a zero height yields infinity or NaN.
            Util = NestedArea / (Height * Extents.Width);
        }
        /// <summary>
        /// Sheets reaching TotalParts sort first, otherwise the higher SheetUtil comes first; obj
        /// is expected to be an NFPSSheetResult.
        /// </summary>
        public int CompareTo(object obj)
        {
            NFPSSheetResult r = obj as NFPSSheetResult;
            if ((Count < TotalParts) && (r.Count >= TotalParts))
                return 1;
            else if ((Count >= TotalParts) && (r.Count < TotalParts))
                return -1;
            return r.SheetUtil.CompareTo(SheetUtil);
        }
    }
    public class NFPSTotalResult : IComparable
    {
        public int TotalParts;
        public int Count; // total parts that are nested
        public int FillerCount;
        public double AvgBoxUtil;
        public double AvgSheetUtil;
        public double Area;
        public double NestedArea;
        /// <summary>
        /// With no sheets this is double.MaxValue, so an empty result loses the height comparison.
        /// </summary>
        public double Height { get { return Res.Count <= 0 ? double.MaxValue : Res[Res.Count - 1].Height; } }
        public int SheetCount { get { return Res.Count; } }
        public List<NFPSSheetResult> Res = new List<NFPSSheetResult>();

        public NFPSTotalResult(int totalparts) { this.TotalParts = totalparts; }
        /// <summary>
        /// Res receives the same sheet objects, so the copy and the source share them.
        /// </summary>
        public NFPSTotalResult(NFPSTotalResult r)
        {
            Count = r.Count;
            FillerCount = r.FillerCount;
            AvgBoxUtil = r.AvgBoxUtil;
            AvgSheetUtil = r.AvgSheetUtil;
            Area = r.Area;
            NestedArea = r.NestedArea;
            TotalParts = r.TotalParts;
            Res.AddRange(r.Res);
        }
        /// <summary>
        /// The sheet's totals are summed, then both averages are recomputed as plain means over all
        /// sheets, e.g. Util 0.8 and 0.6 give AvgBoxUtil 0.7.
        /// </summary>
        public void Add(NFPSSheetResult r)
        {
            Res.Add(r);
            Count += r.Count;
            FillerCount += r.FillerCount;
            Area += r.Area;
            NestedArea += r.NestedArea;

            AvgBoxUtil = 0;
            AvgSheetUtil = 0;
            foreach (NFPSSheetResult res in Res)
            {
                AvgBoxUtil += res.Util;
                AvgSheetUtil += res.SheetUtil;
            }
            AvgBoxUtil /= Res.Count;
            AvgSheetUtil /= Res.Count;
        }
        /// <summary>
        /// Results nesting every part come first. Among those, fewer sheets wins, then lower final
        /// height. Among incomplete ones, the higher AvgSheetUtil wins, with the higher AvgBoxUtil
        /// breaking a tie.
        /// </summary>
        public int CompareTo(object obj)
        {
            NFPSTotalResult r = obj as NFPSTotalResult;
            if ((Count < TotalParts) && (r.Count >= TotalParts))
                return 1;
            else if ((Count >= TotalParts) && (r.Count < TotalParts))
                return -1;
            if ((Count >= TotalParts) && (r.Count >= TotalParts))
            {
                if (SheetCount < r.SheetCount)
                    return -1;
                else if (SheetCount > r.SheetCount)
                    return 1;
            }
            if ((Count < TotalParts) && (r.Count < TotalParts))
                return Calc.Equals(r.AvgSheetUtil.CompareTo(AvgSheetUtil), 0) ? r.AvgBoxUtil.CompareTo(AvgBoxUtil) : r.AvgSheetUtil.CompareTo(AvgSheetUtil);
            // Reached only when both are complete with equal sheet counts, so the lower last-sheet
            // height comes first.
            return Height.CompareTo(r.Height);
        }
    }
}
