/*
 * Merges two regions of polygons into their union. Calculate builds edges from each polygon that
 * reach the other region's bounding box and runs a plane sweep whose callback, via IntersectLines,
 * records the crossing parameter on both edges. It then groups those parameters per polygon and
 * cuts each polygon into open pieces between consecutive crossings. Each piece is tested at the
 * midpoint of its middle edge against an interval tree of the other region's piece edges, pieces
 * outside the other region are kept, and Join chains them end to start into closed polygons. When
 * nothing crosses, containment of a first point decides the result, and when joining fails
 * PolyClip2d.Union is used instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
   public class NFPUnion
   {
      /// <summary>
      /// Point with exact rational coordinates, used by the rational intersection test
      /// IntersectLinesRat.
      /// </summary>
      public class RatPoint
      {
         public Rat64 x, y;
         public RatPoint(Rat64 x, Rat64 y)
         {
            this.x = x;
            this.y = y;
         }
         public RatPoint(Point2d pt)
         {
            x = (Rat64)pt.x;
            y = (Rat64)pt.y;
         }
      }
   
      /// <summary>
      /// Segment from p1 to p2 in rational arithmetic, so that parameter and side tests have no
      /// rounding.
      /// </summary>
      public class RatLine
      {
         public RatPoint p1, p2;
         public RatLine(RatPoint p1, RatPoint p2)
         {
            this.p1 = p1;
            this.p2 = p2;
         }
         public RatLine(Point2d p1, Point2d p2)
         {
            this.p1 = new RatPoint(p1);
            this.p2 = new RatPoint(p2);
         }
   
         /// <summary>
         /// Projection parameter of pt on the line through p1 and p2: 0 at p1, 1 at p2, outside
         /// [0,1] beyond the ends. Example: p1 (0,0), p2 (4,0), pt (1,3) gives dx 4, dy 0, l2 16
         /// and ((0-3)*0 - (0-1)*4)/16 = 0.25. p1 and p2 must differ, since l2 is the divisor.
         /// </summary>
         public Rat64 Param(RatPoint pt)
         {
            Rat64 dx = p2.x - p1.x;
            Rat64 dy = p1.y - p2.y;
            Rat64 l2 = dx * dx + dy * dy;
            return ((p1.y - pt.y) * dy - (p1.x - pt.x) * dx) / l2;
         }
   
         /// <summary>
         /// f1 - f2 is the cross product of p2 - p1 and pt - p1: equal products mean pt lies
         /// exactly on the line, and f1 &gt; f2 is reported as Right.
         /// </summary>
         public Side SideOf(RatPoint pt)
         {
            Rat64 f1 = (p1.x - p2.x) * (p1.y - pt.y);
            Rat64 f2 = (p1.y - p2.y) * (p1.x - pt.x);
            if (f1 == f2)
               return Side.Collinear;
            if (f1 > f2)
               return Side.Right;
            return Side.Left;
         }
      }
   
      /// <summary>
      /// Plane-sweep item for one polygon edge: pl is the polygon's index in Calculate's plys list
      /// and seg the edge index, so edge seg runs from vertex seg to vertex seg + 1. The extents
      /// are cached once at construction.
      /// </summary>
      public class UnionEdge : IExtents2d
      {
         public Line2d l;
         public int pl;
         public int seg;
         Extents2d bb;
         public UnionEdge(Line2d l, int pl, int seg)
         {
            this.l = l;
            this.pl = pl;
            this.seg = seg;
            bb = l.Extents;
         }
   
         #region IExtents2d Members
         public Extents2d Extents
         {
            get { return bb; }
         }
   
         #endregion
      };
   
      /// <summary>
      /// Record of a crossing at parameter par along edge e; Calculate clamps par to [0,1] and
      /// sorts each polygon's records into boundary order.
      /// </summary>
      internal class InterInfo : PlaneSweepIntersection, IComparable
      {
         public UnionEdge e;
         public double par;
         public InterInfo(double par, UnionEdge e, int id)
            : base(null, id, -1)
         {
            this.par = par;
            this.e = e;
         }
   
         #region IComparable Members
         /// <summary>
         /// Orders by edge index, then by parameter on the edge, which is the order the crossings
         /// are met walking the polygon from vertex 0. Calculate sorts per polygon, so only records
         /// of the same polygon are compared.
         /// </summary>
         public int CompareTo(object obj)
         {
            InterInfo i2 = obj as InterInfo;
            if (this.e.seg == i2.e.seg)
               return (this.par.CompareTo(i2.par));
            return (this.e.seg.CompareTo((obj as InterInfo).e.seg));
         }
         #endregion
      };
   
      /// <summary>
      /// Called by the sweep for a pair of edges. Equal ids are rejected; Calculate tags reg1 edges
      /// 0 and reg2 edges 1, so only edges of different regions are intersected. Each crossing
      /// yields two InterInfo records, one per edge, so both polygons are later cut at the same
      /// point.
      /// </summary>
      static PlaneSweepResult ArcSetSweepCallback(IExtents2d a, IExtents2d b, int ida, int idb,
         ref List<PlaneSweepIntersection> res)
      {
         if (ida == idb)
            return PlaneSweepResult.Reject;
         UnionEdge e1 = (UnionEdge)a;
         UnionEdge e2 = (UnionEdge)b;
         List<double> par1 = new List<double>();
         List<double> par2 = new List<double>();
         IntersectLines(e1.l, e2.l, par1, par2);
         // IntersectLines fills par1 and par2 in pairs, so index i refers to the same contact
         // point on both edges.
         for (int i = 0; i < par1.Count; i++)
         {
            res.Add(new InterInfo((double)par1[i], e1, ida));
            res.Add(new InterInfo((double)par2[i], e2, idb));
         }
         if (par1.Count > 0)
            return PlaneSweepResult.Intersect;
         return (PlaneSweepResult.Reject);
      }
   
      /// <summary>
      /// Rational counterpart of IntersectLines: f is the denominator of the crossing parameters
      /// and is zero for parallel lines. A crossing is recorded only when both parameters lie in
      /// [0,1].
      /// </summary>
      static void IntersectLinesRat(RatLine l1, RatLine l2, List<double> par1, List<double> par2)
      {
         Rat64 f = (l1.p1.x * (l2.p2.y - l2.p1.y) +
               l1.p2.x * (l2.p1.y - l2.p2.y) +
               l2.p2.x * (l1.p2.y - l1.p1.y) +
               l2.p1.x * (l1.p1.y - l1.p2.y));
         if (f.A != 0)
         {
            Rat64 g = (l1.p1.x * (l2.p2.y - l2.p1.y) +
                  l2.p1.x * (l1.p1.y - l2.p2.y) +
                  l2.p2.x * (l2.p1.y - l1.p1.y)) / f;
            Rat64 t1;
            if (g >= Rat64.Zero && g <= Rat64.One)
            {
               t1 = g;
               Rat64 h = -(l1.p1.x * (l2.p1.y - l1.p2.y) +
                     l1.p2.x * (l1.p1.y - l2.p1.y) +
                     l2.p1.x * (l1.p2.y - l1.p1.y)) / f;
               Rat64 t2;
               if (h >= Rat64.Zero && h <= Rat64.One)
               {
                  t2 = h;
                  par1.Add((double)t1);
                  par2.Add((double)t2);
               }
            }
         }
         else if (l1.SideOf(l2.p1) == Side.Collinear)
         {
            Rat64 t = l1.Param(l2.p1);
            if (t > Rat64.Zero && t < Rat64.One)
               par1.Add((double)t);
            t = l1.Param(l2.p2);
            if (t > Rat64.Zero && t < Rat64.One)
               par1.Add((double)t);
            t = l2.Param(l1.p1);
            if (t > Rat64.Zero && t < Rat64.One)
               par2.Add((double)t);
            t = l2.Param(l1.p2);
            if (t > Rat64.Zero && t < Rat64.One)
               par2.Add((double)t);
         }
      }
   
         /// <summary>
         /// Finds where segment l1 meets segment l2 and appends the parameter on each to par1 and
         /// par2, always one entry to each list per contact point. A proper crossing is solved
         /// first from the determinant f; otherwise endpoint contacts within 1e-9 are reported.
         /// </summary>
         static void IntersectLines(Line2d l1, Line2d l2, List<double> par1, List<double> par2)
         {
            double f = (l1.Start.x * (l2.End.y - l2.Start.y) +
                  l1.End.x * (l2.Start.y - l2.End.y) +
                  l2.End.x * (l1.End.y - l1.Start.y) +
                  l2.Start.x * (l1.Start.y - l1.End.y));
            double t1, t2, e1, e2, e3, e4;
            // Above 1e-12 the lines are treated as non-parallel; g is the parameter on l1 and h
            // the parameter on l2.
            if (Math.Abs(f) > 0.000000000001)
            {
               double g = (l1.Start.x * (l2.End.y - l2.Start.y) +
                     l2.Start.x * (l1.Start.y - l2.End.y) +
                     l2.End.x * (l2.Start.y - l1.Start.y)) / f;
               if (g >= 0 && g <= 1)
               {
                  t1 = g;
                  double h = -(l1.Start.x * (l2.Start.y - l1.End.y) +
                        l1.End.x * (l1.Start.y - l2.Start.y) +
                        l2.Start.x * (l1.End.y - l1.Start.y)) / f;
                  if (h >= 0 && h <= 1)
                  {
                     t2 = h;
                     // The parameter on l2 is recomputed by projecting the crossing point onto l2
                     // rather than taken from h; Calculate clamps results to [0,1] afterwards.
                     Point2d inr = new Point2d(l1.Start.x + t1 * (l1.End.x - l1.Start.x), l1.Start.y + t1 * (l1.End.y - l1.Start.y));
                     par1.Add(t1);
                     double l22 = l2.Param(inr);
                     par2.Add(l22);
                     return;
                  }
               }
            }
            // Reached for near-parallel lines and for crossings outside either segment. Each
            // endpoint within 1e-9 of the other line, by Line2d.Distance, is recorded with
            // parameter 0 or 1 on its own line, so touching and overlapping edges also produce
            // split points; up to four pairs can be added.
            e1 = l1.Distance(l2.Start);
            e2 = l1.Distance(l2.End);
            e3 = l2.Distance(l1.Start);
            e4 = l2.Distance(l1.End);
            if (e1 <= 1e-9)
            {
               par1.Add(l1.Param(l2.Start));
               par2.Add(0);
            }
            if (e2 <= 1e-9)
            {
               par1.Add(l1.Param(l2.End));
               par2.Add(1);
            }
            if (e3 <= 1e-9)
            {
               par1.Add(0);
               par2.Add(l2.Param(l1.Start));
            }
            if (e4 <= 1e-9)
            {
               par1.Add(1);
               par2.Add(l2.Param(l1.End));
            }
         }
   
         /// <summary>
         /// Rejects the segment only when both endpoints lie beyond the same side of bb; a segment
         /// passing diagonally past a corner still returns true, which merely adds an edge to the
         /// sweep.
         /// </summary>
         public static bool Overlaps(Extents2d bb, Point2d p1, Point2d p2)
         {
            if (p1.x < bb.Left && p2.x < bb.Left)
               return false;
            if (p1.x > bb.Right && p2.x > bb.Right)
               return false;
            if (p1.y < bb.Bottom && p2.y < bb.Bottom)
               return false;
            if (p1.y > bb.Top && p2.y > bb.Top)
               return false;
            return true;
         }
   
         /// <summary>
         /// If either region is null or empty the other is returned as it is, not copied.
         /// </summary>
         public static Region2d Calculate(Region2d reg1, Region2d reg2)
         {
            if (reg1 == null || reg1.Count <= 0)
               return reg2;
            if (reg2 == null || reg2.Count <= 0)
               return reg1;
            PlaneSweep2d ps = new PlaneSweep2d();
            int count = 0;
            Extents2d bb1 = reg1.Extents, bb2 = reg2.Extents;
            List<Poly2d> plys = new List<Poly2d>();
            // reg1 polygons get indices 0 to reg1.Count - 1 in plys and reg2 polygons follow; the
            // later tests of i >= reg1.Count depend on this order.
            foreach (Poly2d pl in reg1)
            {
               int i = plys.Count;
               plys.Add(pl);
               count = pl.NodeCount;
               for (int j = 0; j < count; j++)
               {
                  Point2d p1 = pl.Points[j], p2 = pl.Points[(j + 1) % count];
                  Line2d l = new Line2d(p1, p2);
                  if (Overlaps(bb2, p1, p2))
                     ps.Add(new UnionEdge(l, i, j), 0);
               }
            }
            foreach (Poly2d pl in reg2)
            {
               int i = plys.Count;
               plys.Add(pl);
               count = pl.NodeCount;
               for (int j = 0; j < count; j++)
               {
                  Point2d p1 = pl.Points[j], p2 = pl.Points[(j + 1) % count];
                  Line2d l = new Line2d(p1, p2);
                  if (Overlaps(bb1, p1, p2))
                     ps.Add(new UnionEdge(l, i, j), 1);
               }
            }
            List<PlaneSweepIntersection> ijs = new List<PlaneSweepIntersection>();
            ps.Sweep(ArcSetSweepCallback, ref ijs);
            // No crossings: one region is inside the other or they are apart, judged by testing
            // one vertex of the other region's first polygon.
            if (ijs.Count <= 0)
            {
               if (reg1.Contains(reg2[0][0]))
               {
                  Region2d res = new Region2d();
                  // In the containing region CW polygons are kept as they are and others only if
                  // their first point is outside the contained region; then each polygon of the
                  // contained region whose first point is outside the container is added.
                  foreach (Poly2d pl in reg1)
                  {
                     if (pl.Direction == Direction.CW)
                        res.Add(pl);
                     else if (!reg2.Contains(pl[0]))
                        res.Add(pl);
                  }
                  foreach (Poly2d pl in reg2)
                  {
                     if (!reg1.Contains(pl[0]))
                        res.Add(pl);
                  }
                  return res;
               }
               if (reg2.Contains(reg1[0][0]))
               {
                  Region2d res = new Region2d();
                  foreach (Poly2d pl in reg2)
                  {
                     if (pl.Direction == Direction.CW)
                        res.Add(pl);
                     else if (!reg1.Contains(pl[0]))
                        res.Add(pl);
                  }
                  foreach (Poly2d pl in reg1)
                  {
                     if (!reg2.Contains(pl[0]))
                        res.Add(pl);
                  }
                  return res;
               }
               // Apart: the result holds both regions.
               return new Region2d(reg1) { reg2 };
            }
            List<List<InterInfo>> intInfo = new List<List<InterInfo>>();
            for (int i = 0; i < plys.Count; i++)
            {
               intInfo.Add(new List<InterInfo>());
            }
            // Clamping absorbs rounding of the projection parameters, which can stray just past
            // the edge ends; records are then filed under their polygon index.
            foreach (InterInfo ii in ijs)
            {
               if (ii.par < 0)
                  ii.par = 0;
               else if (ii.par > 1)
                  ii.par = 1;
               intInfo[ii.e.pl].Add(ii);
            }
            // After sorting, consecutive records of a polygon bound one piece of its boundary.
            foreach (List<InterInfo> i2 in intInfo)
            {
               i2.Sort();
            }
            List<List<Poly2d>> left = new List<List<Poly2d>>();
            List<List<Poly2d>> right = new List<List<Poly2d>>();
            // Interval trees keyed by each piece edge's y range, tds1 for reg1 pieces and tds2 for
            // reg2, so Inside only scans edges spanning a given y.
            IntervalTree<Line2d> tds1 = new IntervalTree<Line2d>();
            IntervalTree<Line2d> tds2 = new IntervalTree<Line2d>();
            for (int i = 0; i < plys.Count; i++)
            {
               List<Poly2d> lp = Split(plys[i], intInfo[i]);
               {
                  if (lp.Count > 0)
                  {
                     foreach (Poly2d p2 in lp)
                     {
                        count = p2.NodeCount;
                        // An open piece has one fewer edge than nodes; a closed piece keeps its
                        // closing edge through the modulo index.
                        if (!p2.Closed)
                           count--;
                        for (int j = 0; j < count; j++)
                        {
                           Point2d p1 = p2.Points[j], p3 = p2.Points[(j + 1) % p2.NodeCount];
                           Line2d l = new Line2d(p1, p3);
                           if (i >= reg1.Count)
                              tds2.Add(l, Math.Min(p1.y, p3.y), Math.Max(p1.y, p3.y));
                           else
                              tds1.Add(l, Math.Min(p1.y, p3.y), Math.Max(p1.y, p3.y));
                        }
                     }
                     if (i >= reg1.Count)
                        right.Add(lp);
                     else
                        left.Add(lp);
                  }
               }
            }
            // Each piece is classified by the midpoint of its middle edge, e.g. EdgeCount 5 gives
            // idx 2 and tests p[2] to p[3]. reg1 pieces pass keep false and reg2 pieces keep true,
            // so a boundary shared in the same direction survives once, from reg2, and one shared
            // in opposite directions is dropped from both.
            List<Poly2d> polys = new List<Poly2d>();
            foreach (List<Poly2d> lp in left)
            {
               foreach (Poly2d p in lp)
               {
                  int idx = (int)(p.EdgeCount * 0.5);
                  if (!Inside(tds2, p[idx], p[idx + 1], false))
                     polys.Add(p);
               }
            }
            foreach (List<Poly2d> lp in right)
            {
               foreach (Poly2d p in lp)
               {
                  int idx = (int)(p.EdgeCount * 0.5);
                  if (!Inside(tds1, p[idx], p[idx + 1], true))
                     polys.Add(p);
               }
            }
            // A failed or empty join falls back to the general clipper on both regions together.
            Region2d res2 = Join(polys);
            if (res2 == null || res2.Count <= 0)
               return PolyClip2d.Union(new Region2d() { reg1, reg2 }, false, false);
            return res2;
         }
   
         /// <summary>
         /// Chains pieces into closed polygons: the first remaining piece grows by appending,
         /// without its first point, a piece starting within th of its end, until its own ends meet
         /// within th. Pieces are changed in place.
         /// </summary>
         static Region2d Join(List<Poly2d> polys)
         {
            Region2d res = new Region2d();
            LinkList<Poly2d> lp = new LinkList<Poly2d>();
            foreach (Poly2d pl in polys)
            {
               lp.AddLast(pl);
            }
   
            double th = 0.0001;
            while (lp.Count > 0)
            {
               Poly2d res2 = lp.First.Data;
               lp.EraseFirst();
               while (true)
               {
                  if (res2.Start.Distance(res2.End) < th)
                  {
                     res2.Closed = true;
                     res.Add(res2);
                     break;
                  }
                  LinkListNode<Poly2d> lc = lp.First, rem = null;
                  double dis = double.MaxValue;
                  bool mod = false;
                  // Takes the first piece in list order whose start matches; rem tracks the
                  // nearest start for when none matches.
                  while (lc != null)
                  {
                     double d = lc.Data.Start.Distance(res2.End);
                     if (d <= th)
                     {
                        for (int i = 1; i < lc.Data.NodeCount; i++)
                           res2.Add(lc.Data.Points[i]);
                        lp.Erase(lc);
                        mod = true;
                        break;
                     }
                     if (rem == null || d < dis)
                     {
                        rem = lc;
                        dis = d;
                     }
                     lc = lc.Next;
                  }
                  if (mod)
                     continue;
                  // A chain that can be neither continued nor closed makes Join return null, which
                  // sends Calculate to its fallback.
                  if (rem == null || dis >= 0.0001)
                  {
                     if (res2.Start.Distance(res2.End) < 0.0001)
                     {
                        res2.Closed = true;
                        if (res2.Area > 1e-9)
                           res.Add(res2);
                     }
                     else
                        return null;
                  }
                  else
                  {
                     for (int i = 1; i < rem.Data.NodeCount; i++)
                        res2.Add(rem.Data.Points[i]);
                     lp.Erase(rem);
                  }
                  break;
               }
            }
            return res;
         }
   
         /// <summary>
         /// Cuts pl into the open pieces between consecutive sorted crossings, the last running
         /// from the final crossing round to the first. With no crossings pl is returned whole;
         /// pieces not longer than 0.000001 are dropped.
         /// </summary>
         static List<Poly2d> Split(Poly2d pl, List<InterInfo> info)
         {
            List<Poly2d> res = new List<Poly2d>();
            if (info.Count <= 0)
            {
               if (pl.IsLongerThan(0.000001))
                  res.Add(pl);
               return res;
            }
            int sz = info.Count;
            for (int i = 0; i < sz; i++)
            {
               InterInfo i1 = info[i];
               InterInfo i2 = info[(i + 1) % sz];
               int add = 0;
               // When the last record equals the first, as with a single crossing, adding
               // EdgeCount makes the piece run once round the polygon instead of being empty.
               // Example: one crossing at seg 2 on a 4-edge polygon gives seg2 6.
               if (i == sz - 1 && i1.e.seg == i2.e.seg && i1.par == i2.par)
                  add = pl.EdgeCount;
               Poly2d sp = Split(pl, i1.e.seg, i1.par, i2.e.seg + add, i2.par);
               if (sp.IsLongerThan(0.000001))
                  res.Add(sp);
            }
            return res;
         }
   
         /// <summary>
         /// Extracts the boundary from par1 on edge seg1 to par2 on edge seg2, moving a target
         /// before the start one lap on. Points within 0.000001 (squared 1e-12) of the previous one
         /// are skipped. Example: seg1 2, par1 0.5, seg2 4, par2 0.25 yields Arc(2).Eval(0.5),
         /// pl[3], pl[4], Arc(4).Eval(0.25).
         /// </summary>
         static Poly2d Split(Poly2d pl, int seg1, double par1, int seg2, double par2)
         {
            Poly2d res = new Poly2d();
            if ((seg2 < seg1) || (seg1 == seg2 && par2 < par1))
               seg2 += pl.EdgeCount;
            Point2d last = null;
            for (int i = seg1; i <= seg2; i++)
            {
               if (i == seg1)
               {
                  Point2d pt1 = pl.Arc(i).Eval(par1);
                  if (last == null || last.SquaredDistance(pt1) > 0.000000000001)
                  {
                     res.Add(pt1);
                     last = pt1;
                  }
               }
               // On the last edge its start vertex is added first unless it is also the first
               // edge, then the end point.
               if (i == seg2)
               {
                  if (i != seg1)
                  {
                     if (last == null || last.SquaredDistance(pl[i]) > 0.000000000001)
                     {
                        res.Add(pl[i]);
                        last = pl[i];
                     }
                  }
                  Point2d p = pl.Arc(i).Eval(par2);
                  if (last == null || last.SquaredDistance(p) > 0.000000000001)
                  {
                     res.Add(p);
                     last = p;
                  }
               }
               if (i > seg1 && i < seg2)
               {
                  if (last == null || last.SquaredDistance(pl[i]) > 0.000000000001)
                  {
                     res.Add(pl[i]);
                     last = pl[i];
                  }
               }
            }
            return res;
         }
   
         /// <summary>
         /// Decides whether the midpoint of pt1-pt2 lies inside the edges in t by even-odd counting
         /// along the horizontal line through it. A midpoint within 1e-9 of an edge counts as
         /// inside, except with keep when that edge runs in the same direction as pt1-pt2.
         /// </summary>
         static bool Inside(IntervalTree<Line2d> t, Point2d pt1, Point2d pt2, bool keep)
         {
            Point2d pt = new Point2d((pt1.x + pt2.x) * 0.5, (pt1.y + pt2.y) * 0.5);
            List<Line2d> il = t.Find(pt.y);
            bool io = false;
            // A direction counts as up when y increases, or on equal y when x increases.
            bool orient = pt1.Y < pt2.Y || (pt1.Y == pt2.Y && pt1.X < pt2.X);
            for (int i = 0; i < il.Count; i++)
            {
               Point2d pt11 = il[i].Start, pt12 = il[i].End;
               bool loc = pt11.Y < pt12.Y || (pt11.Y == pt12.Y && pt11.X < pt12.X);
               double dist = Dist(pt11, pt12, pt);
               if (dist < 0.000000001)
               {
                  if (keep && orient == loc)
                     return false;
                  return true;
               }
               // Horizontal edges are skipped. An upward edge toggles the parity when the point is
               // on its Right and a downward one when it is not, so only crossings on one side of
               // the point count.
               if (pt11.Y != pt12.Y)
               {
                  Side side = pt.Side(pt11, pt12, 0.0);
                  if ((side == Side.Right) == loc)
                     io = !io;
               }
            }
            return io;
         }
   
         /// <summary>
         /// Same up test as in Inside, but y values within 1e-9 count as equal.
         /// </summary>
         static bool IsUp(Point2d pt1, Point2d pt2)
         {
            if (Calc.Equals(pt1.y, pt2.y, 0.000000001))
               return pt1.x < pt2.x;
            return pt1.y < pt2.y;
         }
   
         /// <summary>
         /// Distance from 'from' to segment p1-p2: t is the projection parameter, beyond the ends
         /// the endpoint distance is used, and between them the cross product divided by the
         /// length. Example: p1 (0,0), p2 (2,0), from (1,1) gives l2 4, t 0.5 and distance 1.
         /// </summary>
         static double Dist(Point2d p1, Point2d p2, Point2d from)
         {
            double l2 = p1.SquaredDistance(p2);
            double t = ((p1.y - from.y) * (p1.y - p2.y) - (p1.x - from.x) * (p2.x - p1.x)) / l2;
            if (t < 0)
               return from.Distance(p1);
            if (t > 1)
               return from.Distance(p2);
            return Math.Abs((((p1.y - from.y) * (p2.x - p1.x) - (p1.x - from.x) * (p2.y - p1.y)) / l2) * Math.Sqrt(l2));
         }
   
   }
}
