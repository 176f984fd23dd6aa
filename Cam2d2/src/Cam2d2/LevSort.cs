/*
 * Orders polygons so that contours nested inside another come before it. SortLevels gives each
 * LevInfo a containing Parent, a Children list and a nesting Level, and leaves the list ordered by
 * Level, then Created. The public Sort methods wrap each Poly2d in a LevInfo keyed by its position
 * in the input, call SortLevels and then walk that hierarchy. Sort and the Recursive overloads
 * emit each polygon after all its descendants. SortLevOnly emits whole levels from deepest to
 * shallowest, SortFromInToOut climbs parent chains, and SortFromInToOut2 orders siblings by
 * nearest endpoint. Several steps mutate their inputs: Poly2d tags, LevInfo Level and Index, and
 * polyline direction.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2 {
  class LevSort {

    /// <summary>
    /// Fills Level, Parent and Children in place. Parent and Children hold LevInfo.Index values,
    /// not list positions, so they stay valid across the re-sorts below.
    /// </summary>
    public static void SortLevels(List<LevInfo> L) {
      L.Sort();
      // need O(n^2) search - slow but works
      for (int ps = 0; ps < L.Count; ps++) {
        // Each entry is tested only against entries that the default sort placed before it, so a
        // container is found only when that order puts it first. Entries with Area <= 0 never act
        // as containers. Level counts every container found, and Parent keeps the last one in list
        // order.
        for (int ch = 0; ch < ps; ch++) {
          if (L[ch].Area <= 0) continue;
          // The extents overlap is a cheap reject before the point-in-polygon test on the entry's
          // Pt.
          if (L[ps].Extents.Overlaps(L[ch].Extents) && L[ch].Pl.Contains(L[ps].Pt)) {
            L[ps].Level++;
            L[ps].Parent = L[ch].Index;
          }
        }
      }
      // Children are collected only from later positions in the current order, using the Parent
      // values just set.
      for (int i = 0; i < L.Count; i++) {
        for (int j = i + 1; j < L.Count; j++) {
          if (L[j].Parent == L[i].Index) {
            L[i].Children.Add(L[j].Index);
          }
        }
      }
      // Ordering by the first-pass count makes the renumbering loop visit entries with fewer
      // containers first. Where a parent has fewer than its child, its new Level is already set
      // when the child reads it.
      L.Sort((l1, l2) => {
        if (l1.Level != l2.Level) return l1.Level.CompareTo(l2.Level);
        return l2.Area.CompareTo(l1.Area);
      });
      foreach(var l in L) {
        // Replaces the count with parent Level + 1, so entries without a parent get 0; e.g. nested
        // A, B, C end as 0, 1, 2.
        l.Level = FindHighestLevelParent(l, L) + 1;
      }
      L.Sort((l1, l2) => {
        if (l1.Level!=l2.Level) return l1.Level.CompareTo(l2.Level);
        return l1.Created.CompareTo(l2.Created);
      });

    }

    /// <summary>
    /// Returns the highest Level among the parents of every entry sharing l's Index. It returns -1
    /// when none has Parent &gt;= 0 or the parent Index is not in the list, and the caller then
    /// assigns level 0.
    /// </summary>
    private static int FindHighestLevelParent(LevInfo l, List<LevInfo> lev) {
      int hlevel = -1;
      List<int> parents = new List<int>();
      foreach(var p in lev) {
        if (p.Index == l.Index && p.Parent>=0)
          parents.Add(p.Parent);
      }
      foreach(var parent in parents ) {
        foreach(var l2 in lev) {
          if (l2.Index == parent && l2.Level > hlevel) hlevel = l2.Level;
        }
      }
      return hlevel;
    }

    /// <summary>
    /// A Poly2d without a Tag gets its centroid (closed) or midpoint (open), which SortPos uses as
    /// its position when it is a Point2d. Siblings follow the order sorter gives, reordered by
    /// tools and tool_dist.
    /// </summary>
    public static List<Poly2d> Sort(List<Poly2d> polys, PointSort sorter, Point2d startpos, Point2d endpos) {
      List<LevInfo> lev = new List<LevInfo>();
      for(int i=0; i< polys.Count; i++) {
        if (polys[i].Tag == null) {
          if (polys[i].Closed)
            polys[i].Tag = polys[i].Centroid;
          else
            polys[i].Tag = polys[i].Midpoint();
        }
        LevInfo linfo = new LevInfo(polys[i], i);
        lev.Add(linfo);
      }
      SortLevels(lev);
      List<Poly2d> result = new List<Poly2d>();
      // Parent -1 selects the top-level entries; nested ones are reached through the recursion.
      Recursive(lev, -1, sorter, startpos, endpos, result);
      return result;
    }

    /// <summary>
    /// Orders by depth alone: all polygons of the deepest Level first, then each shallower level,
    /// regardless of which parent a polygon belongs to.
    /// </summary>
    public static List<Poly2d> SortLevOnly(List<Poly2d> polys, PointSort sorter, Point2d startpos, Point2d endpos) {
      List<LevInfo> lev = new List<LevInfo>();
      for (int i = 0; i < polys.Count; i++) {
        if (polys[i].Tag == null) {
          if (polys[i].Closed)
            polys[i].Tag = polys[i].Centroid;
          else
            polys[i].Tag = polys[i].Midpoint();
        }
        LevInfo linfo = new LevInfo(polys[i], i);
        lev.Add(linfo);
      }
      SortLevels(lev);
      List<Poly2d> result = new List<Poly2d>();
      if (lev.Count <= 0) return result;
      // SortLevels leaves lev ascending by Level, so the last entry holds the maximum.
      var maxlevel = lev[lev.Count - 1].Level;
      RecursiveByLevel(lev, maxlevel, sorter, startpos, endpos, result);
      return result;
    }

    /// <summary>
    /// Starts from the last contour and walks up the parent chain. When the chain ends, or the
    /// parent still has children not yet used, it restarts from the last contour not yet used.
    /// Setting Index to -1 marks a contour as used.
    /// </summary>
    public static List<Poly2d> SortFromInToOut(List<Poly2d> polys) {
      List<LevInfo> lev = new List<LevInfo>();
      for (int i = 0; i < polys.Count; i++) {
        if (polys[i].Tag == null) {
          if (polys[i].Closed)
            polys[i].Tag = polys[i].Centroid;
          else
            polys[i].Tag = polys[i].Midpoint();
        }
        LevInfo linfo = new LevInfo(polys[i], i);
        lev.Add(linfo);
      }
      SortLevels(lev);
      List<Poly2d> result = new List<Poly2d>();
      if (lev.Count <= 0) return result;

      // After SortLevels the last entry has the highest Level and, among those, the latest
      // Created.
      LevInfo node = lev[lev.Count - 1];

      do {
        result.Add(node.Pl);
        int parentindex = GetIdx(lev, node.Parent);
        // Marking comes before FindChildren, so the node just emitted no longer counts as an
        // unused child of its parent.
        node.Index = -1;
        // GetIdx also returns -1 when the parent was already used, since its Index is now -1. In
        // that case, or when unvisited siblings remain, the walk jumps to the last unused entry.
        if (parentindex < 0 || FindChildren(node.Parent, lev).Count > 0) {

          node = null;
          for (int i = lev.Count - 1; i >= 0; i--) {
            if (lev[i].Index >= 0) {
              node = lev[i];
              break;
            }
          }
          // Each pass marks exactly one new entry, so the loop runs lev.Count times before ending
          // here.
          if (node == null) break;

        } else {
          node = lev[parentindex];
        }

      } while (true);

      return result;
    }

    /// <summary>
    /// Children still come before parents, but siblings follow a nearest-endpoint chain from (0,0),
    /// and polylines may be reversed in place. No tags are filled in here.
    /// </summary>
    public static List<Poly2d> SortFromInToOut2(List<Poly2d> polys) {
      List<LevInfo> lev = new List<LevInfo>();
      for (int i = 0; i < polys.Count; i++) {
        LevInfo linfo = new LevInfo(polys[i], i);
        lev.Add(linfo);
      }
      SortLevels(lev);
      List<Poly2d> result = new List<Poly2d>();
      Point2d startpos = new Point2d(0, 0);
      Recursive2(lev, -1, startpos, result);
      return result;
    }

    public static void Recursive2(List<LevInfo> lev, int parent, Point2d pos, List<Poly2d> res) {

      // prihledate na vyssim leveli a dame si je do pole parents
      // existuji praveze deti, pokud ne, tak skoncime

      List<int> parents = new List<int>();
      // parents holds list positions in lev, while the recursion below passes Index values.
      for (int i = 0; i < lev.Count; i++) {
        if (lev[i].Parent == parent) {
          parents.Add(i);
        }
      }

      if (parents.Count <= 0) return;

      // najdeme nejblizsi polygon k pozici a pokud potrebujeme tak ho obrati
      // presuneme pozici na konec tohoto polygonu

      List<int> od = new List<int>();
      // The whole sibling order is fixed before any child is visited, with pos chaining from each
      // chosen polyline's End to the next one.
      while (parents.Count > 0) {
        od.Add(FindNextAndRemove(lev, parents, ref pos));
      }

      foreach (var id in od) {
        LevInfo l = lev[id];
        // A polyline's children start their own chain from its End, as left by any reversal in
        // FindNextAndRemove.
        Recursive2(lev, l.Index, l.Pl.End, res);
        res.Add(l.Pl);
      }

    }

    /// <summary>
    /// Picks the entry whose nearer endpoint is closest to pos, keeping the first on ties; tosort
    /// must not be empty. If End is strictly nearer than Start, Reverse is called before pos takes
    /// the End. E.g. pos (0,0), Start (5,0), End (1,0): it scores 1 and End is nearer, so the
    /// polyline is reversed first.
    /// </summary>
    private static int FindNextAndRemove(List<LevInfo> lev, List<int> tosort, ref Point2d pos) {
      int idx = 0;
      double best = double.MaxValue;
      for (int i = 0; i < tosort.Count; i++) {
        var sqd = Math.Min(pos.SquaredDistance(lev[tosort[i]].Pl.Start), pos.SquaredDistance(lev[tosort[i]].Pl.End));
        if (sqd < best) {
          best = sqd;
          idx = i;
        }
      }
      if (pos.SquaredDistance(lev[tosort[idx]].Pl.End)<pos.SquaredDistance(lev[tosort[idx]].Pl.Start))
        lev[tosort[idx]].Pl.Reverse();
      pos = lev[tosort[idx]].Pl.End;
      var res = tosort[idx];
      tosort.RemoveAt(idx);
      return res;
    }

    /// <summary>
    /// Returns Index values of unused children only; entries marked with Index -1 are skipped.
    /// </summary>
    private static List<int> FindChildren(int parent, List<LevInfo> lev) {
      List<int> r = new List<int>();
      foreach (var l in lev) {
        if (l.Index >= 0 && l.Parent == parent) {
          r.Add(l.Index);
        }
      }
      return r;
    }

    /// <summary>
    /// Also yields -1 for an entry already marked used, because its Index no longer matches.
    /// </summary>
    private static int GetIdx(List<LevInfo> lev, int idx) {
      // returns position of the LevInfo with index idx

      if (idx < 0) return -1;
      for (int i = 0; i < lev.Count; i++) {
        if (lev[i].Index == idx) return i;
      }
      return -1;
    }

    /// <summary>
    /// The Tag when it is a Point2d, otherwise the start point.
    /// </summary>
    private static Point2d SortPos(Poly2d pl) {
      if (pl.Tag is Point2d) {
        return pl.Tag as Point2d;
      }
      return pl.Start;
    }

    public static void Recursive(List<LevInfo> lev, int parent, PointSort sorter, Point2d startpos, Point2d endpos, List<Poly2d> res) {
      // Each sibling group is ordered from where the last emitted polygon sits, so groups chain
      // onto the earlier output.
      if (res.Count > 0)
        startpos = SortPos(res[res.Count - 1]);
      List<Point2d> pts = new List<Point2d>();
      // Maps each sort position back to its list position, since the sorter returns points rather
      // than indices.
      Dictionary<Point2d, int> dict = new Dictionary<Point2d, int>();
      for (int i = 0; i < lev.Count; i++) {
        LevInfo l = lev[i];
        if (l.Parent == parent) {
          var sdate = SortPos(l.Pl);
          dict[sdate] = i;
          pts.Add(sdate);
        }
      }
      var sorted = sorter.Sort(pts, startpos, endpos);
      // Reorders the sorter's route by tools ascending, then tool_dist ascending; the comparison
      // returns 0 when both match.
      Calc.InsertionSort(sorted, (p1,p2)=> {
        int ip1 = dict[p1];
        int ip2 = dict[p2];
        int tools1 = lev[ip1].tools;
        double dist1 = lev[ip1].tool_dist;
        int tools2 = lev[ip2].tools;
        double dist2 = lev[ip2].tool_dist;
        if (tools1 < tools2) return -1;
        if (tools1 > tools2) return 1;
        if (dist1 < dist2) return -1;
        if (dist1 > dist2) return 1;
        return 0;
      });
      foreach (var pt in sorted) {
        var idx = dict[pt];
        LevInfo l = lev[idx];
        // Descendants are added to res before the polygon itself.
        Recursive(lev, l.Index, sorter, startpos, endpos, res);
        res.Add(l.Pl);
      }
    }

    public static void RecursiveByLevel(List<LevInfo> lev, int level, PointSort sorter, Point2d startpos, Point2d endpos, List<Poly2d> res) {
      if (res.Count > 0)
        startpos = SortPos(res[res.Count - 1]);
      List<Point2d> pts = new List<Point2d>();
      for (int i = 0; i < lev.Count; i++) {
        LevInfo l = lev[i];
        if (l.Level == level) {
          var pos = SortPos(l.Pl);
          // The list position rides on the point's Tag. For a Point2d tag, that point is the
          // polygon's own Tag object, so its Tag is overwritten.
          pos.Tag = i;
          pts.Add(pos);
        }
      }
      // The descent ends at the first level with no entries.
      if (pts.Count <= 0) return;
      var sorted = sorter.Sort(pts, startpos, endpos);
      Calc.InsertionSort(sorted, (p1, p2) => {
        int ip1 = (int)p1.Tag;
        int ip2 = (int)p2.Tag;
        int tools1 = lev[ip1].tools;
        double dist1 = lev[ip1].tool_dist;
        int tools2 = lev[ip2].tools;
        double dist2 = lev[ip2].tool_dist;
        if (tools1 < tools2) return -1;
        if (tools1 > tools2) return 1;
        if (dist1 < dist2) return -1;
        if (dist1 > dist2) return 1;
        return 0;
      });
      res.AddRange(sorted.Select(pt=> (int)pt.Tag).Select(index=>lev[index]).Select(li=>li.Pl));
      // The next level starts from the last polygon emitted, through the startpos update at the
      // top.
      RecursiveByLevel(lev, level - 1, sorter, startpos, endpos, res);
    }

    /// <summary>
    /// Here sorter reorders the sibling Poly2d list in place. It must keep the same objects,
    /// because each one is looked up again in dict.
    /// </summary>
    public static void Recursive(List<LevInfo> lev, int parent, List<Poly2d> res, Action<List<Poly2d>> sorter) {
      Dictionary<Poly2d, int> dict = new Dictionary<Poly2d, int>();
      List<Poly2d> pts = new List<Poly2d>();
      for (int i = 0; i < lev.Count; i++) {
        LevInfo l = lev[i];
        if (l.Parent == parent) {
          var sdate = SortPos(l.Pl);
          dict[l.Pl] = i;
          pts.Add(l.Pl);
        }
      }
      sorter(pts);
      foreach (var pt in pts) {
        var idx = dict[pt];
        LevInfo l = lev[idx];
        Recursive(lev, l.Index, res, sorter);
        res.Add(l.Pl);
      }
    }
  }
}
