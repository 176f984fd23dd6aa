/*
 * Orders points in columns along X. Starting at a corner of their bounding box, the route stays on
 * the current column within acc of lastx, then moves to the extreme remaining X in the sweep
 * direction. No 2-opt pass follows.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2 {
  public class PointSortRightToLeftSpecial : PointSortSide {
    /// <summary>
    /// Passes lefttoright = false, yet SortPosition below reports BottomLeft rather than the base's
    /// BottomRight.
    /// </summary>
    public PointSortRightToLeftSpecial(double acc) : base(false, acc){
    }

    public override PointSortPosition SortPosition() {
      return PointSortPosition.BottomLeft;
    }
  }

  public class PointSortSide : PointSort {

    /// <summary>
    /// Tolerance for treating X values as the same column, passed to Calc.Equals and also compared
    /// directly.
    /// </summary>
    double acc;
    public bool lefttoright = true;

    public override PointSortPosition SortPosition() {
      if (!lefttoright) return PointSortPosition.BottomRight;
      return PointSortPosition.BottomLeft;
    }

    public PointSortSide(bool lefttoright, double acc) {
      this.lefttoright = lefttoright;
      this.acc = acc;
    }

    public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos) {

      LinkedList<Point2d> toSort = new LinkedList<Point2d>(points);

      if (toSort.Count < 2) return points;

      Extents2d ext = new Extents2d();
      foreach (var pp in points) {
        ext.Append(pp);
      }

      // The given startpos and endpos are ignored. The sweep begins at the bounding box's
      // BottomLeft when lefttoright is set, otherwise at TopRight.
      startpos = ext.TopRight;
      if (lefttoright)
        startpos = ext.BottomLeft;

      double lastx = startpos.X;

      LinkedList<Point2d> sorted = new LinkedList<Point2d>();

      sorted.AddLast(FindClosestAndRemove(startpos, lastx, toSort));
      while (toSort.Count > 0) {
        sorted.AddAfter(sorted.Last, FindClosestAndRemove(sorted.Last.Value, lastx, toSort));
        // lastx moves only when Calc.Equals reports the new X as different at tolerance acc, so
        // drift within a column does not shift it.
        if (!Calc.Equals(sorted.Last.Value.X, lastx,acc))
          lastx = sorted.Last.Value.X;
      }

      var list = new List<Point2d>(sorted);

      return list;
    }

    /// <summary>
    /// Rules, in order, for a candidate against the current best: an equal offset from lastx with a
    /// nearer point wins. A candidate within acc of lastx beats a best outside it, never the
    /// reverse. Two inside, or two outside with equal X, go to the nearer, with ties to the later.
    /// Otherwise smaller X wins left to right and larger X right to left. E.g. acc 0.1, lastx 0:
    /// (0.05,2) beats (3,0).
    /// </summary>
    private Point2d FindClosestAndRemove(Point2d pos, double lastx, LinkedList<Point2d> points) {
      var node = points.First;
      var best = node;

      double bestSqDst = best.Value.SquaredDistance(pos);
      double bestlastdist = Math.Abs(best.Value.X - lastx);
      node = node.Next;
      while (node != null) {
        var sqDist = node.Value.SquaredDistance(pos);
        double sqlastdist = Math.Abs(node.Value.X - lastx);
        if (Calc.Equals(bestlastdist,sqlastdist,acc) && sqDist < bestSqDst) {
          // levy nebo pravy stejne daleko
          bestSqDst = sqDist;
          bestlastdist = sqlastdist;
          best = node;

        } else if (sqlastdist <=acc && bestlastdist > acc) {
          // pravy daleko, aktual skoro na X
          bestSqDst = sqDist;
          bestlastdist = sqlastdist;
          best = node;

        } else if (sqlastdist > acc && bestlastdist <= acc) {
          // levy na X, aktual daleko
        } else if (sqlastdist <= acc && bestlastdist <= acc) {
          // oba skoro na lastX
          if (sqDist <= bestSqDst) {
            bestSqDst = sqDist;
            bestlastdist = sqlastdist;
            best = node;
          }
        } else if (Calc.Equals(node.Value.X,best.Value.X,acc)) {
          // best a actual jsou srovnane
          if (sqDist <= bestSqDst) {
            bestSqDst = sqDist;
            bestlastdist = sqlastdist;
            best = node;

          }
        } else if (lefttoright) {
          // Among off-column points with differing X, the leftmost seen so far becomes best and so
          // starts the next column.
          if (node.Value.X < best.Value.X) {
            // doleva je levy, actual vpravo od best (dale)
            bestSqDst = sqDist;
            bestlastdist = sqlastdist;
            best = node;

          }
        } else {
          if (node.Value.X > best.Value.X) {
            // doprava je pravy, actual vlevo od best (dale)
            bestSqDst = sqDist;
            bestlastdist = sqlastdist;
            best = node;
          }
        }
      
        node = node.Next;
      }

      var result = best.Value;
      points.Remove(best);
      return result;
    }

  }
}
