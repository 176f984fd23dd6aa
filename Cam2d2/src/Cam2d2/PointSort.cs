/*
 * Orders points into a short visiting route. PointSortClosest builds a nearest-neighbour chain,
 * forward from startpos or backward from endpos. PointSortClosestLine seeds a chain with the
 * points nearest startpos and endpos, then inserts each remaining point beside its nearest
 * segment. Both then run a time-limited 2-opt pass that reverses stretches of the route while that
 * shortens it. The returned points are the given objects reordered, which LevSort relies on to map
 * them back.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cam2d2 {
  /// <summary>
  /// Sort returns the points in visit order, and SortPosition reports a PointSortPosition for the
  /// strategy.
  /// </summary>
  public abstract class PointSort {
    public abstract List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos);
    public abstract PointSortPosition SortPosition();
  }

  public class PointSortClosest : PointSort {

    public override PointSortPosition SortPosition() {
      return PointSortPosition.Leadin;
    }

    /// <summary>
    /// Orders entities by the centroids of their regions, nearest neighbour from startpos, and maps
    /// each point back to its entity.
    /// </summary>
    public static List<Entity> Sort(List<Entity> ents, Point2d startpos) {
      Dictionary<Point2d, Entity> dict = new Dictionary<Point2d, Entity>();
      List<Point2d> pts = new List<Point2d>();
      foreach (var ent in ents) {
        var reg = ent.ToRegion();
        var pt = reg.Centroid;
        dict[pt] = ent;
        pts.Add(pt);
      }
      var sorted = new PointSortClosest().Sort(pts, startpos, null);
      List<Entity> result = new List<Entity>();
      foreach (var pt in sorted) {
        result.Add(dict[pt]);
      }
      return result;
    }

    public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos) {

      LinkedList<Point2d> toSort = new LinkedList<Point2d>(points);

      // With fewer than two points the input list itself is returned.
      if (toSort.Count < 2) return points;

      LinkedList<Point2d> sorted = new LinkedList<Point2d>();

      // With an end position the chain grows backwards. The point nearest endpos goes last, then
      // each earlier slot takes the remaining point nearest the current first. startpos plays no
      // part in this greedy step.
      if (endpos != null) {
        sorted.AddLast(FindClosestAndRemove(endpos, toSort));
        while (toSort.Count > 0) {
          sorted.AddBefore(sorted.First, FindClosestAndRemove(sorted.First.Value, toSort));
        }

      } else {
        sorted.AddLast(FindClosestAndRemove(startpos, toSort));

        while (toSort.Count > 0) {
          // The search starts from the last point's Point2d Tag when it has one, otherwise from
          // the point itself, in both cases using a copy.
          Point2d p1 = new Point2d(sorted.Last.Value);
          if (p1.Tag != null && p1.Tag is Point2d) {
            p1 = new Point2d(p1.Tag as Point2d);
          }
          Point2d pt = FindClosestAndRemove(p1, toSort);
          sorted.AddAfter(sorted.Last, pt);
        }
      }

      var list = new List<Point2d>(sorted);

      // Bracketing with startpos and endpos makes 2-opt count the legs to them without moving
      // them, since RemoveCross never reverses the first or last slot. They are stripped again
      // afterwards.
      if (startpos != null && endpos != null) {
        list.Insert(0, startpos);
        list.Add(endpos);
      }

      // Caps the 2-opt improvement at 10000 ms.
      RemoveCross(list, 10000);

      if (startpos != null && endpos != null) {
        list.RemoveAt(0);
        list.RemoveAt(list.Count - 1);
      }

      return list;
    }


    /// <summary>
    /// Linear scan for the nearest point; because ties use &lt;=, the later node wins. points must
    /// not be empty.
    /// </summary>
    private Point2d FindClosestAndRemove(Point2d pos, LinkedList<Point2d> points) {
      var node = points.First;
      var best = node;

      double bestSqDst = best.Value.SquaredDistance(pos);
      node = node.Next;
      while (node != null) {
        var sqDist = node.Value.SquaredDistance(pos);
        if (sqDist <= bestSqDst) {
          bestSqDst = sqDist;
          best = node;
        }
        node = node.Next;
      }

      var result = best.Value;
      points.Remove(best);
      return result;
    }

    /// <summary>
    /// Tests replacing edges v1→v1+1 and v2→v2+1 with v1→v2 and v1+1→v2+1 by reversing slots
    /// v1+1..v2. Leaving ends use a point's Point2d Tag, arriving ends the point itself. With
    /// squared lengths, old 100 and new 90 give 99 &lt; 100, so the change is accepted; new 91
    /// gives 100.1 and is rejected.
    /// </summary>
    private bool TwoOpt(List<Point2d> tour, int v1, int v2) {
      Point2d t1 = tour[v1];
      Point2d t2 = tour[v2];
      Point2d t3 = tour[v1 + 1];
      if (t1.Tag != null && t1.Tag is Point2d)
        t1 = new Point2d(t1.Tag as Point2d);
      if (t2.Tag != null && t2.Tag is Point2d)
        t2 = new Point2d(t2.Tag as Point2d);
      if (t3.Tag != null && t3.Tag is Point2d)
        t3 = new Point2d(t3.Tag as Point2d);
      double oldEdge1 = t1.SquaredDistance(tour[v1 + 1]);
      double oldEdge2 = t2.SquaredDistance(tour[v2 + 1]);
      double newEdge1 = t1.SquaredDistance(tour[v2]);
      double newEdge2 = t3.SquaredDistance(tour[v2 + 1]);
      if ((newEdge1 + newEdge2) * 1.10 < oldEdge1 + oldEdge2) {
        ReverseSubtour(tour, v1 + 1, v2);
      } else {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reverses t[v1..v2] inclusive, in place.
    /// </summary>
    private void ReverseSubtour(List<Point2d> t, int v1, int v2) {
      while (v2 > v1) {
        var tmp = t[v1];
        t[v1] = t[v2];
        t[v2] = tmp;
        v1++; v2--;
      }
    }

    /// <summary>
    /// v1 runs from 0 and v2 from v1+2 to count-2, so slot 0 and the last slot are never reversed.
    /// After a success p1 steps back so the same v1 is retried. Passes repeat until one finds
    /// nothing or ms milliseconds pass.
    /// </summary>
    private bool RemoveCross(List<Point2d> tour, int ms) {
      int count = tour.Count;
      bool improvement = false;
      Stopwatch w = new Stopwatch();
      w.Start();
      while (w.ElapsedMilliseconds < ms) {
        bool imp = false;
        for (int p1 = 1; p1 < count - 1; p1++) {
          if (w.ElapsedMilliseconds > ms) break;
          for (int p2 = p1 + 2; p2 <= count - 1; p2++) {
            if (TwoOpt(tour, p1 - 1, p2 - 1)) {
              imp = true;
              improvement = true;
              p1--;
              break;
            }
          }
        }
        if (!imp) break;
      }
      return improvement;
    }

    /// <summary>
    /// Nearest-neighbour order from startpos, with no end position.
    /// </summary>
    internal static List<Point2d> Sort(List<Point2d> pts, Point2d startpos) {
      var ps = new PointSortClosest();
      return ps.Sort(pts, startpos, null);
    }
  }


  public class PointSortClosestLine : PointSort {

    public override PointSortPosition SortPosition() {
      return PointSortPosition.Leadin;
    }

    public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos) {

      LinkedList<Point2d> toSort = new LinkedList<Point2d>(points);

      if (toSort.Count < 2) return points;

      LinkedList<Point2d> sorted = new LinkedList<Point2d>();

      // Both seeds are taken before the loop, so the chain always has a segment for the insertion
      // step.
      sorted.AddLast(FindClosestAndRemove(startpos, toSort));
      sorted.AddLast(FindClosestAndRemove(endpos, toSort));
      while (toSort.Count > 0) {
        FindClosestAndRemove(sorted, toSort);
      }

      var list = new List<Point2d>(sorted);

      RemoveCross(list, 10000);

      return list;
    }

    private Point2d FindClosestAndRemove(Point2d pos, LinkedList<Point2d> points) {
      var node = points.First;
      var best = node;

      double bestSqDst = best.Value.SquaredDistance(pos);
      node = node.Next;
      while (node != null) {
        var sqDist = node.Value.SquaredDistance(pos);
        if (sqDist <= bestSqDst) {
          bestSqDst = sqDist;
          best = node;
        }
        node = node.Next;
      }

      var result = best.Value;
      points.Remove(best);
      return result;
    }

    /// <summary>
    /// Compares every remaining point with every segment of the chain and keeps the single closest
    /// pair, keeping the first on ties. That point is then inserted between the segment's two nodes
    /// and removed from points.
    /// </summary>
    private Point2d FindClosestAndRemove(LinkedList<Point2d> pts, LinkedList<Point2d> points) {
      var node2 = points.First;

      LinkedListNode<Point2d> nnode = null;
      LinkedListNode<Point2d> best = null;
      double closestDist = 0;

      while (node2 != null) {
        var pt = node2.Value;

        var node = pts.First;
        for (var nd = node.Next; nd != null; nd = nd.Next) {
          var l = new Line2d(node.Value, nd.Value);
          var dist = l.Distance(pt);
          if (nnode == null || dist < closestDist) {
            nnode = node;
            closestDist = dist;
            best = node2;
          }
          node = nd;
        }
        node2 = node2.Next;
      }
      var result = best.Value;
      pts.AddAfter(nnode, best.Value);
      points.Remove(best);
      return result;
    }

    /// <summary>
    /// Same acceptance rule as PointSortClosest, but on the raw points, without Tag positions.
    /// </summary>
    private bool TwoOpt(List<Point2d> tour, int v1, int v2) {
      double oldEdge1 = tour[v1].SquaredDistance(tour[v1 + 1]);
      double oldEdge2 = tour[v2].SquaredDistance(tour[v2 + 1]);
      double newEdge1 = tour[v1].SquaredDistance(tour[v2]);
      double newEdge2 = tour[v1 + 1].SquaredDistance(tour[v2 + 1]);
      if ((newEdge1 + newEdge2) * 1.10 < oldEdge1 + oldEdge2) {
        ReverseSubtour(tour, v1 + 1, v2);
      } else {
        return false;
      }
      return true;
    }

    private void ReverseSubtour(List<Point2d> t, int v1, int v2) {
      while (v2 > v1) {
        var tmp = t[v1];
        t[v1] = t[v2];
        t[v2] = tmp;
        v1++; v2--;
      }
    }

    private bool RemoveCross(List<Point2d> tour, int ms) {
      int count = tour.Count;
      bool improvement = false;
      Stopwatch w = new Stopwatch();
      w.Start();
      while (w.ElapsedMilliseconds < ms) {
        bool imp = false;
        for (int p1 = 1; p1 < count - 1; p1++) {
          if (w.ElapsedMilliseconds > ms) break;
          for (int p2 = p1 + 2; p2 <= count - 1; p2++) {
            if (TwoOpt(tour, p1 - 1, p2 - 1)) {
              imp = true;
              improvement = true;
              p1--;
              break;
            }
          }
        }
        if (!imp) break;
      }
      return improvement;
    }
  }
}
