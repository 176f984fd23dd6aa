/*
 * Builds two outlines of a ruled surface that runs from height 0 up to a thickness, plus the links
 * between matching points on them. The horizontal offset is the thickness times the tangent of the
 * bevel angle, and a second angle sets how far a corner may be extended. Calculate offsets the
 * contour with OffsetRuled, unions it and merges arcs with FixArcs, then offsets it back and
 * reworks inner corners. FixConnections turns the node tags left by OffsetRuled into matching
 * parameter pairs. Calculate2 uses the library offset union instead and emits 3D lines. Both paths
 * repair corners with FindExtPoint, GetTanPos and Apollonius fillets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;

namespace Cam2d2
{
  public class RuledBevelUniform
  {
    /// <summary>
    /// Produces one top/bottom pair for each polygon of the offset union, so a contour that splits
    /// yields several pairs, and always returns true. Example: thick 10 and ang 45° give offdist
    /// 10. Each line in cons2 runs from a top point at height thick down to a bottom point at
    /// height 0.
    /// </summary>
    public static bool Calculate2(Poly2d poly, double thick, double ang, double maxang, out List<Poly2d> top, out List<Poly2d> bot, out List<Line3d> cons2) {
      CamAPI.GetMatMacOrDefault(out var _, out var mac);
      double maxtoold = mac.MaxToolDiameter;
      double  offdist = Math.Abs(thick * Math.Tan(ang));
      double maxoffset = Math.Abs(thick * Math.Tan(maxang));
      top = new List<Poly2d>();
      bot = new List<Poly2d>();
      cons2 = new List<Line3d>();
      foreach (var newpoly in poly.OffsetUnion(offdist, OffsetGapType.OpenRounded)) {
        // Each piece's orientation marks it as a hole before it is forced to CW, so the sign of
        // the back offset below depends only on that flag.
        var hole = newpoly.Direction == Direction.CCW;
        newpoly.Direction = Direction.CW;
        // These index tags are read from the back-offset points below to match each top point to a
        // bottom node.
        for (int i = 0; i < newpoly.Points.Count; i++) {
          newpoly.Points[i].Tag = i;
        }
        // Offsetting back by the same distance, with the sign flipped for holes, gives the top
        // outline; union pieces beyond the first are dropped.
        var poly2 = PolyClip2d.Union(newpoly.Offset(hole?offdist:-offdist, OffsetGapType.OpenRounded), false, false);
        if (poly2.Count > 0) {
          var pl2 = poly2[0];
          FixCorners(newpoly, poly, Math.Abs(offdist), maxoffset);
          FixCorners(pl2, poly, Math.Abs(offdist), maxoffset);
          top.Add(pl2);
          bot.Add(newpoly);
          // last holds the bottom index matched by the previous tagged top point. A repeated index
          // links to the next bottom node instead, and a jump over indices adds an extra line to
          // the node just before it. Example: tags 2, 2, 5 link to nodes 2, 3, then 4 and 5.
          int last = -1;
          foreach (var pt in pl2.Points) {
            if (pt.Tag is int) {
              var i = (int) pt.Tag;
              var endpt = newpoly[i];
              if (i==last) endpt = newpoly[i + 1];
              if (last >= 0 && i>last+1) {
                cons2.Add(new Line3d(pt.x, pt.y, thick, newpoly[i - 1].x,newpoly[i-1].y, 0));
              }
              cons2.Add(new Line3d(pt.x, pt.y, thick, endpt.x, endpt.y, 0));
              last = i;
            }
          }
        }
      }



      return true;
    }
    /// <summary>
    /// Finds arcs of radius offradius, the rounded corners an offset creates, and either sharpens
    /// them or swaps them for a smaller fillet. Neighbours a0 and a2 are extended toward each other
    /// with a loose limit of dist×1000. The containment tests skip a corner when the meeting point
    /// lies on the wrong side, which depends on the arc direction and on whether orig is a hole.
    /// </summary>
    private static void FixCorners(Poly2d pl, Poly2d orig, double offradius, double dist) {
      var hole = orig.Direction == Direction.CCW;
      for (int i = 0; i < pl.EdgeCount; i++) {
        var a1 = pl.Arc(i);
        if (!a1.Linear && Calc.Equals(a1.Radius, offradius, 0.0001)) {
          var a0 = pl.Arc(i-1);
          var a2 = pl.Arc(i+1);
          var pt = FindExtPoint(a0, a2, dist*1000);
          if (pt != null) {
            if (a1.Direction == Direction.CW) {
              var isInPl = pl.Contains(pt);
              if (isInPl && !hole) continue;
              if (!isInPl && hole) continue;
            } else {
              var isInPl = pl.Contains(pt);
              if (!isInPl && !hole || isInPl && hole || orig.Distance(pt)>0.1) continue;
            }
            // A meeting point farther than dist from the old centre would stick out too far. In
            // that case the first Apollonius circle that is smaller than the old arc, centred
            // within dist and on the correct side of orig, and whose tangents match at both ends
            // replaces the corner.
            if (a1.Center.Distance(pt) > dist) {
              var dir = a1.Direction;
              var d = new Circle2d(a1.Center, dist);
              foreach(var c in Apollonius2d.ComputeTanTanTan(a0, a2, d)) {
                if (c.Radius < a1.Radius && a1.Center.Distance(c.Center)<dist) {
                  var isIn = orig.Contains(c.Center);
                  if (!isIn && !hole || isIn && hole) {
                    var t1 = GetTanPos(a0, c.Center);
                    var t2 = GetTanPos(a2, c.Center);
                    if (a0.Distance(t1) > 0.01 && a2.Distance(t2) > 0.01) {
                      var arc = Arc2d.CreateCSE(c.Center, t1, t2, dir);
                      var a0cut = new Arc2d(a0);
                      var a2cut = new Arc2d(a2);
                      a0cut.SetEnd(t1);
                      a2cut.SetStart(t2);
                      if (Calc.AngleEquals(a0cut.EndTangent, arc.StartTangent,1E-06) && Calc.Equals(a2cut.StartTangent, arc.EndTangent)) {
                        a0.SetEnd(t1);
                        a2.SetStart(t2);
                        pl[i - 1].Bulge = a0.Bulge;
                        pl[i].x = t1.x;
                        pl[i].y = t1.y;
                        pl[i].Bulge = arc.Bulge;
                        pl[i + 1].x = t2.x;
                        pl[i + 1].y = t2.y;
                        pl[i + 1].Bulge = a2.Bulge;
                        break;
                      }
                    }
                  }
                }
              }
            } else {
              // Copies are trimmed first, so the sharp corner is applied only if neither neighbour
              // comes nearer the old centre than the offset radius. Nodes i and i+1 both move to
              // pt and keep their own tags, which shrinks the corner arc to zero length.
              var a0clone = new Arc2d(a0);
              var a2clone = new Arc2d(a2);
              a0clone.SetEnd(pt);
              a2clone.SetStart(pt);
              if (a0clone.Distance(a1.Center) >= offradius - 0.001 && a2clone.Distance(a1.Center) >= offradius - 0.001) {
                a0.SetEnd(pt);
                a2.SetStart(pt);
                var t = pl[i].Tag;
                pl[i] = new PolyPoint2d(pt);
                pl[i].Tag = t;
                t = pl[i + 1].Tag;
                pl[i+1] = new PolyPoint2d(pt);
                pl[i - 1].Bulge = a0.Bulge;
                pl[i + 1].Bulge = a2.Bulge;
                pl[i + 1].Tag = t;
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Returns false when either union is empty. top is the contour offset by offdist and then back
    /// by -offdist (pl3); bot is the single offset (pl2). cons2 holds (top, bottom) parameter pairs
    /// that link corresponding positions.
    /// </summary>
    public static bool Calculate(Poly2d poly, double thick, double ang, double maxang, out Poly2d top, out Poly2d bot, out List<Pair<double, double>> cons2) {
      CamAPI.GetMatMacOrDefault(out var _, out var mac);
      double maxtoold = mac.MaxToolDiameter;

      top = new Poly2d();
      bot = new Poly2d();
      cons2 = new List<Pair<double, double>>();
      var newpoly = new Poly2d(poly);
      double  offdist = Math.Abs(thick * Math.Tan(ang));
      double maxoffset = Math.Abs(thick * Math.Tan(maxang));

      newpoly.Clean(0.001);
      var hole = newpoly.Direction == Direction.CW;
      // Holes offset the other way, so the sign is flipped before the polyline is forced to CCW.
      if (hole) offdist = -offdist;
      newpoly.Direction = Direction.CCW;
      // With extend=true, OffsetRuled may keep sharp corners within maxoffset; the back offset
      // below passes false.
      var pl2 = OffsetRuled(newpoly, offdist, maxoffset, true);

      // The first node is kept so the union result can be reopened at the node nearest to it,
      // which keeps the start position stable.
      var start = pl2[0];
      var poly2 = PolyClip2d.Union(pl2, false, false);
      if (poly2.Count <= 0) return false;
      pl2 = poly2[0];
      pl2.Clean(0.001);
      FixArcs(pl2);
      pl2.Clean();

      pl2 = pl2.Split(new Point2d[] { pl2[pl2.ClosestNode(start)] })[0];
      pl2.Closed = true;
      pl2.Clean();
      // Each pl3 node is tagged with the pl2 edge index it came from, and FixConnections reads
      // those tags as pl2 node indices.
      var pl3 = OffsetRuled(pl2, -offdist, maxoffset, false);
      poly2 = PolyClip2d.Union(pl3, false, false);
      if (poly2.Count <= 0) return false;
      pl3 = poly2[0];
      pl3.Clean(0.001);
      FixArcs(pl3);
      pl3.Clean();
      // For holes, all three polylines are reversed back to the input orientation and the tags are
      // remapped. The mapping treats reversal as keeping node 0 and sending node k to n−k.
      // Reversed pl3 node i reads the saved tag of node (n−i) mod n, and that tag t becomes (m−t)
      // mod m for a pl2 of m nodes. Example: with n=5 and m=6, i=1 reads node 4, and a tag of 2
      // becomes 4.
      if (hole) {
        var dict = new Dictionary<int, int>();
        for (int i = 0; i < pl3.NodeCount; i++) {
          if (pl3[i].Tag != null) {
            dict[i] = (int)pl3[i].Tag;
          }
        }

        newpoly.Reverse();
        pl2.Reverse();
        pl3.Reverse();

        for (int i=0;i<pl3.NodeCount; i++) {
          pl3[i].Tag = null;
          var polyi = (pl3.NodeCount - i) % pl3.NodeCount;
          if (dict.ContainsKey(polyi)) {
            pl3[i].Tag = (pl2.NodeCount - dict[polyi]) % pl2.NodeCount;
          }
          
        }
      }
      if (!hole) {
        // Only outer contours get inner-corner rework; half of the largest tool diameter is added
        // to the offset radius as clearance when the corner is refitted.
        FixInnerCorners(pl3, newpoly, Math.Abs(offdist), maxoffset, hole, maxtoold*0.5);
      }
      pl3.Clean();
      cons2 = FixConnections(ref pl2, ref pl3, start);
      top = pl3;
      bot = pl2;
      return true;
    }

    /// <summary>
    /// Pairs each tagged top node with the bottom node its tag names, and also with the bottom node
    /// before it when both are equally far away. Both polylines are reopened at the pair whose
    /// bottom point is nearest start, then rebuilt from SubPoly(0, 1). The result is a sorted list
    /// of (top, bottom) parameter pairs framed by (0,0) and (1,1).
    /// </summary>
    private static List<Pair<double, double>> FixConnections(ref Poly2d pl2, ref Poly2d pl3, Point2d start) {
      List<Pair<double, double>> cons2;
      var pairs = new List<Pair<Point2d,Point2d>>();
      var index = 0;
      var minst = double.MaxValue;
      for (int i = 0; i < pl3.NodeCount; i++) {
        if (pl3[i].Tag != null) {
          var node = (int)pl3[i].Tag;
          pairs.Add(new Pair<Point2d,Point2d>(pl3[i], pl2[node]));
          var st = pl2[node].Distance(start);
          if (st<minst) {
            minst = st;
            index = pairs.Count - 1;
          }
          if (Calc.Equals(pl3[i].Distance(pl2[node]), pl3[i].Distance(pl2[node - 1]))) {
            pairs.Add(new Pair<Point2d, Point2d>(pl3[i], pl2[node - 1]));
          }
        }
      }
      pl3 = pl3.Split(new Point2d[] { pairs[index].First })[0];
      pl2 = pl2.Split(new Point2d[] { pairs[index].Second })[0];
      pl2.Closed = true;
      pl3.Closed = true;
      pl3.Clean();
      pl2.Clean();
      var pp3 = new PartPoly(pl3, null);
      var pp2 = new PartPoly(pl2, null);
      var a = pp3.SubPoly(0, 1);
      var b = pp2.SubPoly(0, 1);
      pl3 = a.ToPoly();
      pl3.Closed = true;
      pl2 = b.ToPoly();
      pl2.Closed = true;
      cons2 = new List<Pair<double, double>>();
      cons2.Add(new Pair<double, double>(0, 0));
      cons2.Add(new Pair<double, double>(1, 1));
      
      foreach (var pair in pairs) {
        var p1 = pl3.Param(pair.First);
        var p2 = pl2.Param(pair.Second);
        // At the seam, 0 can mean the end of the loop. A bottom 0 opposite a top past halfway
        // becomes 1, and a top near 0 opposite a bottom past halfway becomes 1. Pairs equal to the
        // seeded (0,0) or (1,1) are dropped. Example: (0.9, 0) becomes (0.9, 1).
        if (p2 == 0 && p1>0.5) p2 = 1;
        if (p1 == 0 && p2 == 0) continue;
        if (p1 < 0.000001 && p2 > 0.5) p1 = 1;
        if (p1 == 1 && p2 == 1) continue;
        cons2.Add(new Pair<double, double>(p1, p2));
      }
      // Sorts by top parameter; top values equal within Calc.Equals tolerance are ordered by
      // bottom parameter.
      cons2.Sort((aa, bb) => !Calc.Equals(aa.First, bb.First) ? aa.First.CompareTo(bb.First) : aa.Second.CompareTo(bb.Second));
      foreach (var pair in cons2) {
        pl3.Eval(pair.First);
        pl2.Eval(pair.Second);
      }
      return cons2;
    }

    /// <summary>
    /// Returns every node index within 0.0001 of the smallest distance found so far, or an empty
    /// list when there are no nodes. Example: distances 5, 3, 3.00005, 4 give [1, 2]. A node that
    /// is closer by less than the tolerance is added without lowering minDist.
    /// </summary>
    private static List<int> ClosestNode(Poly2d pl,Point2d pt) {
      var lst = new List<int>();
      double minDist = -1;
      for (int i = 0; i < pl.NodeCount; i++) {
        var dist = pt.Distance(pl[i]);
        if (minDist < 0) {
          minDist = dist;
          lst.Clear();
          lst.Add(i);
        } else if (Calc.Equals(dist,minDist,0.0001)) {
          lst.Add(i);
        } else if (dist < minDist) {
          minDist = dist;
          lst.Clear();
          lst.Add(i);
        }
      }
      return lst;
    }
    /// <summary>
    /// Merges two consecutive arc edges into one under three conditions: the first ends at the top
    /// or bottom point of its circle, both start nodes carry the same tag, and the three-point arc
    /// passes within 0.001 of both midpoints. Node i+1 becomes an untagged, zero-bulge copy of node
    /// i+2, leaving a zero-length edge; Calculate calls Clean right after.
    /// </summary>
    public static void FixArcs(Poly2d pl3) {
      for (int i = 0; i < pl3.EdgeCount; i++) {
        var a1 = pl3.Arc(i);
        var a2 = pl3.Arc(i + 1);
        if (!a1.Linear && !a2.Linear) {
          var ind1 = pl3[i].Tag == null ? -1 : (int)pl3[i].Tag;
          var ind2 = pl3[i + 1].Tag == null ? -1 : (int)pl3[i + 1].Tag;
          var cp1 = new Point2d(a1.Center.x, a1.Center.y + a1.Radius);
          var cp2 = new Point2d(a1.Center.x, a1.Center.y - a1.Radius);
          var arc2 = Arc2d.Create3p(a1.Start, a1.End, a2.End);
          if (cp1.Distance(a1.End) < 0.001 || cp2.Distance(a1.End) < 0.001) {
            if (ind1 >= 0 && ind1 == ind2 && arc2.Distance(a1.MidPoint) < 0.001 && arc2.Distance(a2.MidPoint)<0.001) {
              pl3[i].Bulge = arc2.Bulge;
              pl3[i + 1] = new PolyPoint2d(pl3[i + 2]);
              pl3[i + 1].Tag = null;
              pl3[i + 1].Bulge = 0;

            }
          }
        }
      }
    }
    /// <summary>
    /// Offsets each edge on its own with Offset2, tags it with its source edge index, and joins
    /// consecutive offset edges. Touching ends are snapped and a single crossing trims both edges.
    /// Any other gap is extended to a sharp point or fillet (only with extend) or bridged by an arc
    /// tangent to the previous edge. With no edges a copy is returned.
    /// </summary>
    public static Poly2d OffsetRuled(Poly2d pl, double dist, double maxdist, bool extend = false) {
      if (pl.EdgeCount <= 0) return new Poly2d(pl);
      var pl2 = new Poly2d();
      int ind = 0;
      var a1 = pl.Arc(ind);

      var arc2 = pl.Arc(ind++).Offset2(dist);
      arc2.Tag = ind - 1;

      bool iscl = false;
      while (!iscl) {
        Arc2d a2 = new Arc2d();
        Arc2d arc3 = new Arc2d();
        // On the closing pass, arc3 is the first edge already emitted and a2 the first source
        // edge, so a2.Start is the vertex between the last and first edges.
        if (ind < pl.EdgeCount) {
          a2 = pl.Arc(ind++);
        } else if (pl.Closed) {
          arc3 = pl2.Arc(0);
          arc3.Tag = pl2.Points[0].Tag;
          a2 = pl.Arc(0);
          iscl = true;
        } else {
          pl2.Add(arc2);
          break;
        }
        if (!iscl) {
          arc3 = a2.Offset2(dist);
          arc3.Tag = ind - 1;
        }
        if (arc2.End.Distance(arc3.Start) <= 0.0001) {
          arc2.End = new Point2d(arc3.Start);
          pl2.Add(arc2);
        } else {
          var pts = Intersect2d.ArcArc(arc2, arc3);
          // When no crossing is found, an arc3 start that lies on arc2 counts as the single
          // crossing.
          if (pts.Count <= 0 && arc2.Distance(arc3.Start)<0.0001) pts.Add(arc3.Start);
          if (pts.Count == 1) {
            arc2.End = new Point2d(pts[0]);
            arc3.Start = new Point2d(pts[0]);
            if (iscl && pl.Closed) {
              // The closing join trims the first emitted edge, so pl2's first point is rewritten
              // to match.
              pl2.Points[0] = new PolyPoint2d(arc3.Start.x, arc3.Start.y, arc3.Bulge);
              pl2.Points[0].Tag = arc3.Tag;
            }
            pl2.Add(arc2);
          } else {
            var extended = true;
            // Extension is tried only when the tangent bridge would sweep less than half a turn. A
            // sharp point is accepted if neither edge grows by maxdist or more and the point stays
            // within maxdist of the source vertex; otherwise extended stays true.
            if (extend && Arc2d.CreateSED(arc2.End, arc3.Start, arc2.EndTangent).SweepAngle < Math.PI) {
              var pt = FindExtPoint(arc2, arc3, maxdist);
              if (pt != null) {
                var aall2 = new Arc2d(arc2);
                var arc3ll2 = new Arc2d(arc3);
                aall2.SetEnd(pt);
                arc3ll2.SetStart(pt);
                var d1 = aall2.Length - arc2.Length;
                var d2 = arc3ll2.Length - arc3.Length;
                if (d1<maxdist && d2<maxdist && pt.Distance(a2.Start)<maxdist) {
                  extended = false;
                  arc2.SetEnd(pt);
                  arc3.SetStart(pt);
                  pl2.Add(arc2);
                  if (iscl && pl.Closed) {
                    pl2.Points[0] = new PolyPoint2d(arc3.Start.x, arc3.Start.y, arc3.Bulge);
                    pl2.Points[0].Tag = arc3.Tag;
                  }
                }
              } else {
                // With no meeting point, ExtendFillet may trim both edges to a fillet's tangent
                // points. Because extended stays true, the tangent bridge built below then follows
                // that fillet. The offset distance is passed as the radius limit and maxdist as
                // the search radius.
                if (ExtendFillet(a2.Start, arc2, arc3, dist, maxdist, pl.Direction) && (iscl && pl.Closed)) {
                  pl2.Points[0] = new PolyPoint2d(arc3.Start.x, arc3.Start.y, arc3.Bulge);
                  pl2.Points[0].Tag = arc3.Tag;
                }
              }
            }
            if (extended) {
              var pp1 = Arc2d.CreateSED(arc2.End, arc3.Start, arc2.EndTangent);
              // A near-zero arc2 has no usable end tangent. If arc3 is also near zero, the shorter
              // arc centred on the source vertex is used. Otherwise the bridge is built backwards
              // from arc3's start tangent and then reversed.
              if (arc2.Length<0.0001) {
                if (arc3.Length < 0.0001) {
                  var pp2 = Arc2d.CreateCSE(a2.Start, arc2.End, arc3.Start, Direction.CW);
                  var pp3 = Arc2d.CreateCSE(a2.Start, arc2.End, arc3.Start, Direction.CCW);
                  pp1 = pp2.Length < pp3.Length ? pp2 : pp3;
                } else {
                  pp1 = Arc2d.CreateSED(arc3.Start, arc2.End, arc3.StartTangent + Math.PI);
                  pp1.Reverse();
                }
              }
                
              // a1 is the source of arc2; when the offset carries that arc past its centre, the
              // complementary bridge is used.
              if (ArcWrap(a1, dist)) pp1 = pp1.Complement();
              pl2.Add(arc2);
              pp1.Tag = arc3.Tag;
              pl2.Add(pp1);
            }
          }
        }
        // Slides the window, so the next join starts from the trimmed arc3 and its source edge.
        arc2 = arc3;
        a1 = a2;
        
      }
      if (iscl) pl2.Closed = true;
      return pl2;
    }

    /// <summary>
    /// Searches the Apollonius circles tangent to prev, next and a circle of radius dist around c
    /// for one smaller than radius and centred within dist of c. Its tangent points must lie more
    /// than 0.01 off the current edges, and the trimmed edges must meet its arc with matching
    /// tangents. On success, prev and next are trimmed in place and the caller adds the arc.
    /// </summary>
    private static bool ExtendFillet(Point2d c, Arc2d prev, Arc2d next, double radius, double dist, Direction dir) {
      var d = new Circle2d(c, dist);
      foreach (var circle in Apollonius2d.ComputeTanTanTan(prev, next, d)) {
        if (circle.Radius < radius && c.Distance(circle.Center) < dist) {
          var t1 = GetTanPos(prev, circle.Center);
          var t2 = GetTanPos(next, circle.Center);
          if (prev.Distance(t1) > 0.01 && next.Distance(t2) > 0.01) {
            var arc = Arc2d.CreateCSE(circle.Center, t1, t2, dir == Direction.CW ? Direction.CW : Direction.CCW);
            var a0cut = new Arc2d(prev);
            var a2cut = new Arc2d(next);
            a0cut.SetEnd(t1);
            a2cut.SetStart(t2);
            if (Calc.AngleEquals(a0cut.EndTangent, arc.StartTangent,1E-06) && Calc.Equals(a2cut.StartTangent, arc.EndTangent)) {
              prev.SetEnd(t1);
              next.SetStart(t2);
              return true;
            }
          }
        }
      }

      return false;
    }
    /// <summary>
    /// Returns true when the signed offset carries an arc past its centre. dist is negated for a
    /// negative bulge, and the sum with the radius must fall below −0.0001. Example: radius 3,
    /// positive bulge and dist −5 give −2, so true. Lines always give false.
    /// </summary>
    private static bool ArcWrap(Arc2d a, double dist) {
      if (a.Linear) return false;
      if (a.Bulge < 0) dist = -dist;
      return a.Radius + dist < -0.0001;
    }

    /// <summary>
    /// Reworks corner arcs of radius offradius that run opposite to orig's direction (CCW when hole
    /// is set). A corner whose extended edges don't meet, or meet near orig, gets a fillet near a
    /// reference centre. A meeting point close to both centres becomes a sharp corner instead.
    /// </summary>
    private static void FixInnerCorners(Poly2d pl, Poly2d orig, double offradius, double dist, bool hole, double maxtd) {
      var dir = orig.Direction;
      if (hole) dir = Direction.CCW;
      for (int i = 0; i < pl.EdgeCount; i++) {
        var a1 = pl.Arc(i);
        if (!a1.Linear && a1.Direction != dir && Calc.Equals(a1.Radius, offradius,0.001)) {
          var a0 = pl.Arc(i - 1);
          var a2 = pl.Arc(i + 1);
          var pt = FindExtPoint(a0, a2, dist*10);
          if (pt == null || orig.Distance(pt) <= 0.1) {
            // The reference centre is where the neighbours, offset by the corner radius plus
            // maxtd, cross exactly once; otherwise it is the old arc centre.
            var arc0 = a0.Offset(offradius + maxtd);
            var arc2 = a2.Offset(offradius + maxtd);
            var c = a1.Center;
            var cpts = Intersect2d.ArcArc(arc0, arc2);
            if (cpts.Count == 1)
              c = cpts[0];
            if (pt == null || c.Distance(pt) > dist) {
              var d = new Circle2d(c, dist + maxtd);
              var circs = Apollonius2d.ComputeTanTanTan(a0, a2, d);
              // Circles are tried smallest first. The first one centred within dist and outside
              // orig, with its arc midpoint outside orig and tangents matching the trimmed
              // neighbours, replaces the corner.
              circs.Sort((ca, cb) => ca.Radius.CompareTo(cb.Radius));
              foreach (var circle in circs) {
                if (c.Distance(circle.Center) < dist && !orig.Contains(circle.Center)) {
                  var t1 = GetTanPos(a0, circle.Center);
                  var t2 = GetTanPos(a2, circle.Center);
                  var arc = Arc2d.CreateCSE(circle.Center, t1, t2, dir == Direction.CW ? Direction.CCW : Direction.CW);
                  if (!orig.Contains(arc.MidPoint)) {
                    var a0cut = new Arc2d(a0);
                    var a2cut = new Arc2d(a2);
                    a0cut.SetEnd(t1);
                    a2cut.SetStart(t2);
                    if (Calc.AngleEquals(a0cut.EndTangent, arc.StartTangent,1E-06) && Calc.Equals(a2cut.StartTangent, arc.EndTangent)) {
                      a0.SetEnd(t1);
                      a2.SetStart(t2);
                      pl[i - 1].Bulge = a0.Bulge;
                      pl[i].x = t1.x;
                      pl[i].y = t1.y;
                      pl[i].Bulge = arc.Bulge;
                      pl[i + 1].x = t2.x;
                      pl[i + 1].y = t2.y;
                      pl[i + 1].Bulge = a2.Bulge;
                      break;
                    }
                  }
                }
              }
            }
            else if (pt != null && a1.Center.Distance(pt) <= dist && orig.Distance(pt) <= 0.1) {
              a0.SetEnd(pt);
              a2.SetStart(pt);
              pl[i] = new PolyPoint2d(pt);
              var t = pl[i + 1].Tag;
              pl[i + 1] = new PolyPoint2d(pt);
              pl[i - 1].Bulge = a0.Bulge;
              pl[i + 1].Bulge = a2.Bulge;
              pl[i + 1].Tag = t;
            }
          }
        }
      }
    }
    /// <summary>
    /// Extends a1 forward and a2 backward and returns where the extensions cross, or null if they
    /// don't. Edges that are already tangent return the midpoint of the gap between them. Lines are
    /// extended by maxdist+1 and arcs by the rest of their circle. With several crossings, the one
    /// reached first along a1's extension wins.
    /// </summary>
    private static Point2d FindExtPoint(Arc2d a1, Arc2d a2, double maxdist) {
      if (Calc.AngleEquals(a1.EndTangent, a2.StartTangent,1E-06)) return new Line2d(a1.End, a2.Start).MidPoint;
      Arc2d arc;
      if (a1.Linear) {
        arc = new Arc2d(a1.End, a1.End.Polar(a1.Start.Angle(a1.End), maxdist + 1));
      } else {
        arc = a1.Complement();
        arc.Reverse();
      }
      Arc2d arc3;
      if (a2.Linear) {
        arc3 = new Arc2d(a2.Start, a2.Start.Polar(a2.End.Angle(a2.Start), maxdist + 1));
      } else {
        arc3 = a2.Complement();
        arc3.Reverse();
      }
      var pts = Intersect2d.ArcArc(arc, arc3);
      if (pts.Count <= 0) return null;
      if (pts.Count == 1) return pts[0];
      var arc2 = new Arc2d(arc);
      var arc4 = new Arc2d(arc);
      arc2.SetEnd(pts[0]);
      arc4.SetEnd(pts[pts.Count - 1]);
      var rv = pts[0];
      if (arc4.Length < arc2.Length) {
        rv = pts[pts.Count - 1];
      }

      return rv;

    }

    /// <summary>
    /// Returns where a circle centred at pt touches a: the perpendicular foot on the infinite line,
    /// or the nearest point on an arc's full circle. The result may lie outside the edge itself.
    /// </summary>
    private static Point2d GetTanPos(Arc2d a, Point2d pt) {
      if (a.Linear) {
        var l = new Line2d(a.Start, a.End);
        return l.ClosestPointInfinite(pt);
      }
      var c = new Circle2d(a.Center, a.Radius);
      return c.ClosestPoint(pt);

    }
  }
}
