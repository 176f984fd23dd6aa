using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2.Bev5xV2 {
  internal class QuadInfo {
    public Point2d p1, p2;
    public List<Quad> quads = new List<Quad>();
    public List<Region> clipped = new List<Region>();

    internal void TrimQuads(QuadInfo prev, QuadInfo next) {
      foreach (Quad q in quads) {
        Region r = Trim(q, prev, next);
        // A patch left with no area yields no region and is skipped.
        if (r!=null) clipped.Add(r);
      }
    }

    private Region Trim(Quad q, QuadInfo prev, QuadInfo next) {
      var vPlane = GetPlane(q);
      Poly2d vPoly = new Poly2d();

      foreach (var p in q.Vertices) {
        var pp = vPlane.Project(p);
        vPoly.Add(new Point2d(pp.X, pp.Y));
      }
      vPoly.Closed = true;
      // we want to keep the fragment if its on the outside in regards to the line
      bool prevSide = prev.p1.Side(p1, p2) == Side.Left;
      bool nextSide = next.p2.Side(p1, p2) == Side.Left;
      Region2d prevReg = new Region2d();
      foreach (var qprev in prev.quads) {
        var qPlane = GetPlane(qprev);
        if (Plane.Intersection(vPlane, qPlane, out Segment3D segment) == planeIntersectionType.Intersecting) {
          var p1 = vPlane.Project(segment.P0);
          var p2 = vPlane.Project(segment.P1);
          Line2d l = new Line2d(new Point2d(p1.X, p1.Y), new Point2d(p2.X, p2.Y));
          var p = ClipToLine(vPoly, l, prevSide ? Side.Right : Side.Left);
          if (p.NodeCount > 0)
            prevReg.Add(p);
        }
      }

      Region2d nextReg = new Region2d();
      foreach (var qnext in next.quads) {
        var qPlane = GetPlane(qnext);
        if (Plane.Intersection(vPlane, qPlane, out Segment3D segment) == planeIntersectionType.Intersecting) {
          var p1 = vPlane.Project(segment.P0);
          var p2 = vPlane.Project(segment.P1);
          Line2d l = new Line2d(new Point2d(p1.X, p1.Y), new Point2d(p2.X, p2.Y));
          var p = ClipToLine(vPoly, l, nextSide ? Side.Right : Side.Left);
          if (p.NodeCount > 0)
            nextReg.Add(p);
        }
      }

      // A union keeps the patch area that lies outside any one neighbour plane, while Merge keeps
      // only the area outside all of them; which one applies depends on whether the neighbour's
      // point lies left of this segment.
      if (!prevSide)
        prevReg = ClipperBoolean.Union(prevReg);
      else
        prevReg = Merge(prevReg);

      if (!nextSide)
        nextReg = ClipperBoolean.Union(nextReg);
      else
        nextReg = Merge(nextReg);

      // now we should have two intersection shapes
      // for this shape we want to find the intersection area
      Region2d reg = ClipperBoolean.Intersect(prevReg, nextReg);
      // Only the first polygon of the intersection becomes a region; any others are dropped.
      if (reg.Count > 0 && reg[0].NodeCount > 0) {
        // shape found, add it as shape
        List<Point3D> vertices = new List<Point3D>();
        foreach (var p in reg[0].Points)
          vertices.Add(vPlane.PointAt(p.x, p.y));
        // The first point is repeated at the end so the LinearPath closes back on itself.
        vertices.Add(vPlane.PointAt(reg[0].Points[0].x, reg[0].Points[0].y));
        return new Region(new LinearPath(vertices));
      }
      return null;
    }

    // all regions will be intersected in order to get an invariant region
    private Region2d Merge(Region2d rprev) {
      // With no polygon there is nothing to intersect, so the empty region is returned as is.
      if (rprev.Count == 0) return rprev;
      Region2d reg = new Region2d(new Poly2d[] { rprev[0] });
      for (var i = 1; i< rprev.Count; i++) {
        reg = ClipperBoolean.Intersect(reg, new Region2d(new Poly2d[] { rprev[i] }));
      }
      return reg;
    }

    private Plane GetPlane(Quad q) {
      // if normal not generated a plane cannot be extracted
      if (q.Normal == null) q.Regen(0.1);
      return new Plane(q.Vertices[0], q.Normal);
    }

    private Poly2d ClipToLine(Poly2d pl, Line2d l, Side outside = Side.Left) {
      Poly2d pout = new Poly2d();
      // start with first point being either in or out
      bool cIn = !(l.Side(pl[0]) == outside);
      // Each edge runs from pl[i] to pl[i + 1], so on a closed poly the last edge wraps back to
      // the first point.
      for (int i = 0; i < pl.NodeCount; i++) {
        // distance of requested side regardless of former side
        bool c = !(l.Side(pl[i + 1]) == outside);
        if (cIn)
          pout.Add(pl[i]);

        // A crossing point is added only when the edge changes side, which keeps the clipped
        // outline closed along the cut line.
        if ((cIn != c) && Intersect2d.SegmentLine(new Line2d(pl[i], pl[i + 1]), l, out Point2d pint)) {
          pout.Add(pint);
        }
        cIn = c;
      }
      pout.Closed = true;
      return pout;
    }
  }
  
}
