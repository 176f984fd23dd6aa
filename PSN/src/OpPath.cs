/*
 * Implements the interpreter's path operators and operand-stack operators, together with the path
 * model and two operand types (real numbers and save objects) they use. Each operator reads its
 * arguments from the top of the operand stack through negative PeekOp offsets, acts on the graphic
 * state or the stack, and pops what it consumed. A Path holds SubPaths, and a SubPath holds
 * PathPoints whose Type tells which segment starts at that point: LineTo is followed by one end
 * point, and CurveTo by two CurveCtrl points and an end point. pathforall, pathbbox and the
 * GraphicsPath conversion all walk that same point encoding. Each class's Register method binds
 * operator names to these static methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using DALVEREX.Genamo;

namespace PSN
{
  /// <summary>
  /// Static operator implementations for path construction and path queries; every public-facing
  /// method takes the execution context and works only through its operand stack and GraphicState.
  /// </summary>
  internal class OpPath
  {
    internal static Point2d ReadPoint(ExecutionContext ps, int xindex)
    {
      // Reads two numeric operands as floats without popping them; with xindex = -2 the X comes
      // from the second item below the top and the Y from the top item.
      return new Point2d((float)TNumber.Cast(ps.PeekOp(xindex)).RealValue, (float)TNumber.Cast(ps.PeekOp(xindex + 1)).RealValue);
    }

    //*********************************************************************************************
    // Start a new path
    //*********************************************************************************************
    internal static void newpath(ExecutionContext ps)
    {
      ps.GraphicState.NewPath();
    }

    //*********************************************************************************************
    // Return the current path point as a valid operand
    //*********************************************************************************************
    internal static void currentpoint(ExecutionContext ps)
    {
      // The two coordinates are pushed as reals, X first, so Y ends up on top of the stack.
      Point2d p = ps.GraphicState.CurrentPoint;
      ps.PushOp(new TReal(p.X));
      ps.PushOp(new TReal(p.Y));
    }

    //*********************************************************************************************
    // Start a new subpath at a location
    //*********************************************************************************************
    internal static void moveto(ExecutionContext ps)
    {
      // Operands are peeked first and popped only after the graphic state call returns, so if
      // MoveTo throws, both numbers stay on the stack.
      double x = (TNumber.Cast ((ps.PeekOp (-2)))).RealValue;
      double y = (TNumber.Cast ((ps.PeekOp (-1)))).RealValue;
      ps.GraphicState.MoveTo (x, y);
      ps.PopOp (2);
    }

    //*********************************************************************************************
    // Add a line to the current path
    //*********************************************************************************************
    internal static void lineto(ExecutionContext ps)
    {
      // Same peek-then-pop order as moveto: x is the second item from the top, y is the top.
      double x = (TNumber.Cast((ps.PeekOp(-2)))).RealValue;
      double y = (TNumber.Cast((ps.PeekOp(-1)))).RealValue;
      ps.GraphicState.LineTo(x, y);
      ps.PopOp(2);
    }
    //*********************************************************************************************
    // Add a subpath at a new location
    //*********************************************************************************************
    internal static void rmoveto(ExecutionContext ps)
    {
      // The numbers are offsets from the current point, which GraphicState.RMoveTo applies.
      double x = (TNumber.Cast((ps.PeekOp(-2)))).RealValue;
      double y = (TNumber.Cast((ps.PeekOp(-1)))).RealValue;
      ps.GraphicState.RMoveTo(x, y);
      ps.PopOp(2);
    }
    //*********************************************************************************************
    // Add a line to the current path, relative
    //*********************************************************************************************
    internal static void rlineto(ExecutionContext ps)
    {
      // Relative form of lineto; the operands stay on the stack if RLineTo throws.
      double x = (TNumber.Cast((ps.PeekOp(-2)))).RealValue;
      double y = (TNumber.Cast((ps.PeekOp(-1)))).RealValue;
      ps.GraphicState.RLineTo(x, y);
      ps.PopOp(2);
    }

    //*********************************************************************************************
    // Return the distance factor that must be used to compute the
    // control points of the bezier curve that defines an arc
    //*********************************************************************************************
    static double BezierPointDistanceFactor(double alpha)
    {
      // The circular arc is x = cos(a), y = sin(a)

      double costheta1 = 1 - Math.Cos(alpha);
      double tanalpha = Math.Tan(alpha);

      // For a half-sweep a, this ratio works out to (4/3)*tan(a/2), the control-handle length per
      // unit radius for one Bezier segment. Example: for a 90 degree segment the caller passes a =
      // pi/4, so tan(a) = 1, the numerator is 0.2929*4/3 = 0.3905, the denominator is 1.4142 - 1 +
      // 0.2929 = 0.7071, and the factor is about 0.5523. A negative a gives the same magnitude
      // with a negative sign.
      double distfactor =
      (4.0 / 3.0) *
      costheta1 * tanalpha / (Math.Sqrt(1 + tanalpha * tanalpha) - 1 + costheta1);

      return distfactor;
    }

    //*********************************************************************************************
    // Convert an arc into bezier points
    //*********************************************************************************************
    static bool ArcToBezierPoints(double ang1, double ang2, double rad, double x, double y, bool ccw, List<Point2d> pts)
    {

      // For a counterclockwise arc, ang2 is raised by full turns until it is not below ang1, so
      // the sweep runs forward. Example: 350 degrees to 10 degrees becomes 350 to 370.
      while (ccw && ang2 < ang1)
        ang2 += Math.PI * 2;

      // For a clockwise arc, ang2 is lowered by full turns until it is not above ang1. Example:
      // ang1 = 0 and ang2 = pi/2 becomes ang2 = -3pi/2, which is a 270 degree clockwise sweep.
      while (!ccw && ang2 > ang1)
        ang2 -= Math.PI * 2;

      // angdiff is always the non-negative sweep size, whichever direction is used.
      double angdiff = (ccw ? ang2 - ang1 : ang1 - ang2);

      // The sweep is split into segments of at most 90 degrees. Example: a 100 degree sweep gives
      // ceil(1.11) = 2 segments of 50 degrees each. Equal angles give n = 0, so no curve is
      // produced.
      int n = (int)Math.Ceiling(angdiff / (Math.PI / 2));
      if (n <= 0)
        return false;

      // alpha carries the direction: positive steps go counterclockwise and negative steps go
      // clockwise.
      double alpha = (ccw ? angdiff / n : -(angdiff / n));

      double a1 = ang1;
      double cu, su;

      // The handle factor depends only on the segment size, so it is computed once for all
      // segments.
      double dist = BezierPointDistanceFactor(alpha / 2);

      // Each pass appends four points, start, control 1, control 2 and end, so the list length is
      // always 4*n. Note that cu holds the sine and su holds the cosine.
      for (int i = 0; i < n; i++)
      {

        double a2 = a1 + alpha;
        cu = Math.Sin(a1);
        su = Math.Cos(a1);

        // The start point is the center plus rad times (cos a1, sin a1).
        pts.Add(new Point2d(su * rad + x, cu * rad + y));
        // The first control point moves from the start along the tangent (-sin a1, cos a1), scaled
        // by dist*rad. A negative dist for clockwise steps flips the tangent direction.
        pts.Add(new Point2d((su - (dist * cu)) * rad + x, (cu + (dist * su)) * rad + y));

        cu = Math.Sin(a2);
        su = Math.Cos(a2);

        // The second control point moves back from the end point along the tangent at a2.
        pts.Add(new Point2d(((su + dist * cu) * rad + x), ((cu - dist * su) * rad + y)));
        pts.Add(new Point2d(su * rad + x, cu * rad + y));

        a1 = a2;

      }
      return true;
    }
    //*********************************************************************************************
    // Common code to build arcs
    //*********************************************************************************************
    internal static void InternalArc(ExecutionContext ps, double x, double y, double r, double ang1, double ang2, bool ccw)
    {

      // Receives the groups of four Bezier points built by ArcToBezierPoints.
      var array = new List<Point2d>();

      // If a current point exists, the arc is joined to it by a straight line. If not, the arc
      // begins a new subpath at its start point.
      if (ps.GraphicState.HasCurrentPoint())
      {
        Point2d cp = ps.GraphicState.CurrentPoint;
        Point2d sp = new Point2d(x + Math.Cos(ang1) * r, y + Math.Sin(ang1) * r);
        // The join line is skipped when the arc start is within 1e-6 of the current point on both
        // axes, which avoids a zero-length segment.
        if (Math.Abs(sp.X - cp.X) > 0.000001 || Math.Abs(sp.Y - cp.Y) > 0.000001)
          ps.GraphicState.LineTo(sp.x, sp.y);
      }
      else
      {
        // The start point is center + r*(cos ang1, sin ang1), the same point the first Bezier
        // group starts at.
        ps.GraphicState.MoveTo(x + Math.Cos(ang1) * r, y + Math.Sin(ang1) * r);
      }

      // Index i is the start point of each group, which is already the current point, so only
      // points i+1 to i+3 are passed to CurveTo.
      if (ArcToBezierPoints(ang1, ang2, r, x, y, ccw, array))
        for (int i = 0; i < array.Count; i += 4)
          ps.GraphicState.CurveTo(array[i + 1].x, array[i + 1].y, array[i + 2].x, array[i + 2].y, array[i + 3].x, array[i + 3].y);
    }

    //*********************************************************************************************
    // Add a positive arc to the current path
    //*********************************************************************************************
    internal static void arc(ExecutionContext ps)
    {
      // Operands from bottom to top are x y r ang1 ang2, with the angles in degrees; they are
      // converted to radians before use.
      double x = (TNumber.Cast((ps.PeekOp(-5)))).RealValue;
      double y = (TNumber.Cast((ps.PeekOp(-4)))).RealValue;
      double r = (TNumber.Cast((ps.PeekOp(-3)))).RealValue;
      double ang1 = (TNumber.Cast((ps.PeekOp(-2)))).RealValue;
      double ang2 = (TNumber.Cast((ps.PeekOp(-1)))).RealValue;

      ang1 = OpMath.DegToRad(ang1);
      ang2 = OpMath.DegToRad(ang2);

      // true selects the counterclockwise direction, so ang2 is normalised to be at or after ang1.
      InternalArc(ps, x, y, r, ang1, ang2, true);

      ps.PopOp(5);
    }

    //*********************************************************************************************
    // Add a negative arc to the current path
    //*********************************************************************************************
    internal static void arcn(ExecutionContext ps)
    {
      double x = (TNumber.Cast((ps.PeekOp(-5)))).RealValue;
      double y = (TNumber.Cast((ps.PeekOp(-4)))).RealValue;
      double r = (TNumber.Cast((ps.PeekOp(-3)))).RealValue;
      double ang1 = (TNumber.Cast((ps.PeekOp(-2)))).RealValue;
      double ang2 = (TNumber.Cast((ps.PeekOp(-1)))).RealValue;

      ang1 = OpMath.DegToRad(ang1);
      ang2 = OpMath.DegToRad(ang2);

      // false selects the clockwise sweep, so arcn from 0 to 90 degrees traces 270 degrees the
      // other way round.
      InternalArc(ps, x, y, r, ang1, ang2, false);

      ps.PopOp(5);
    }
    //*********************************************************************************************
    // Add an arc that starts at the current segment
    //*********************************************************************************************
    internal static void arcto(ExecutionContext ps)
    {
      // The arc is fitted into the corner formed by the current point (x1,y1), the point (x2,y2)
      // and the point (x3,y3). The operands are x2 y2 x3 y3 r, with r on top.
      Point2d cp = ps.GraphicState.CurrentPoint;
      double x1 = cp.x;
      double y1 = cp.y;
      double x2 = TNumber.Cast((ps.PeekOp(-5))).RealValue;
      double y2 = TNumber.Cast((ps.PeekOp(-4))).RealValue;
      double x3 = TNumber.Cast((ps.PeekOp(-3))).RealValue;
      double y3 = TNumber.Cast((ps.PeekOp(-2))).RealValue;
      double r = TNumber.Cast((ps.PeekOp(-1))).RealValue;

      // d is the cross product of (P1-P2) and (P1-P3); its sign gives the turn direction at P2.
      // Example: P1=(0,0), P2=(10,0), P3=(10,10) gives d = (-10)(-10) - 0 = 100, a left turn, so
      // the arc is counterclockwise.
      double d = ((x1 - x2) * (y1 - y3) - (y1 - y2) * (x1 - x3));
      bool ccw;
      if (d > 0.000001)
        ccw = true;
      else if (d < -0.000001)
        ccw = false;
      else
      {
        // For collinear points, a zero-radius arc with equal angles only adds a line to (x2, y2).
        // Both tangent points are then (x2, y2).
        InternalArc(ps, x2, y2, 0, 0, 0, true);
        // The collinear case still removes the five operands and pushes four results, keeping the
        // stack effect the same as in the normal case.
        ps.PopOp(5);
        ps.PushOp(new TReal(x2)); ps.PushOp(new TReal(y2));
        ps.PushOp(new TReal(x2)); ps.PushOp(new TReal(y2));
        return;
      }

      // a1 and a2 are the directions of the two segments turned 90 degrees toward the inside of
      // the turn. Offsetting each segment by r along these normals gives two lines whose crossing
      // is the arc center.
      double a1 = Math.Atan2(y2 - y1, x2 - x1) + (ccw ? Math.PI / 2 : -Math.PI / 2);
      double a2 = Math.Atan2(y3 - y2, x3 - x2) + (ccw ? Math.PI / 2 : -Math.PI / 2);

      // p1-p2 is the first segment shifted by r, and p3-p4 is the second. In the example with r =
      // 2 these are y = 2 and x = 8.
      double p1x = x1 + Math.Cos(a1) * r;
      double p1y = y1 + Math.Sin(a1) * r;

      double p2x = x2 + Math.Cos(a1) * r;
      double p2y = y2 + Math.Sin(a1) * r;

      double p3x = x2 + Math.Cos(a2) * r;
      double p3y = y2 + Math.Sin(a2) * r;

      double p4x = x3 + Math.Cos(a2) * r;
      double p4y = y3 + Math.Sin(a2) * r;

      // Intersection of the line p1-p2 with the line p3-p4 by determinants. h is the parameter
      // along p1->p2. Example: dd = -100 and the numerator is -80, so h = 0.8 and the center is (0
      // + 0.8*10, 2) = (8,2).
      double dd = p1x * (p4y - p3y) + p2x * (p3y - p4y) + p4x * (p2y - p1y) + p3x * (p1y - p2y);
      double h = (p1x * (p4y - p3y) + p3x * (p1y - p4y) + p4x * (p3y - p1y)) / dd;
      double cx = p1x + h * (p2x - p1x);
      double cy = p1y + h * (p2y - p1y);
      double v1x = x2 - x1, v1y = y2 - y1;
      double len2 = v1x * v1x + v1y * v1y;
      // A first segment shorter than 1e-3 has no direction, so no tangent point can be projected
      // onto it.
      if (len2 < 0.000001)
        throw new Stop(PostScriptError.undefinedresult, "arcto => uncreatable arc #1");
      // u1 is the projection of (center - P1) onto the first segment, divided by its squared
      // length, so q1 is the foot of the perpendicular from the center: the first tangent point.
      // Example: u1 = 80/100 = 0.8, so q1 = (8,0).
      double u1 = ((y1 - cy) * (y1 - y2) - (x1 - cx) * (x2 - x1)) / len2;
      double q1x = x1 + (u1) * v1x;
      double q1y = y1 + (u1) * v1y;

      double v2x = x3 - x2, v2y = y3 - y2;
      len2 = v2x * v2x + v2y * v2y;
      if (len2 < 0.000001)
        throw new Stop(PostScriptError.undefinedresult, "arcto => uncreatable arc #2");
      // Same projection on the second segment; in the example u2 = 20/100 = 0.2, so q2 = (10,2).
      double u2 = ((y2 - cy) * (y2 - y3) - (x2 - cx) * (x3 - x2)) / len2;
      double q2x = x2 + (u2) * v2x;
      double q2y = y2 + (u2) * v2y;

      // Angles from the center to the two tangent points are already in radians. In the example
      // they are -pi/2 and 0.
      double aa1 = Math.Atan2(q1y - cy, q1x - cx);
      double aa2 = Math.Atan2(q2y - cy, q2x - cx);

      // InternalArc draws a line from the current point to q1 (unless they coincide), then the arc
      // from q1 to q2.
      InternalArc(ps, cx, cy, r, aa1, aa2, ccw);

      // The results are pushed in the order xt1 yt1 xt2 yt2, the two tangent points; in the
      // example that is 8 0 10 2.
      ps.PopOp(5);
      ps.PushOp(new TReal(q1x));
      ps.PushOp(new TReal(q1y));
      ps.PushOp(new TReal(q2x));
      ps.PushOp(new TReal(q2y));
    }

    //*********************************************************************************************
    // Convert curves into straight line segments
    //*********************************************************************************************
    internal static void flattenpath(ExecutionContext ps)
    {
      // "Converts each curve in the current path into a sequence of line segments whose endpoints
      // are within the distance given by the current flatness setting.
      // The flatness value is usually between 0.2 and 1.0, with smaller numbers giving finer approximation.
      // The default flatness is device dependent.

      // N.B. GDI+ provides no direct support for this function. There is a function,
      // GraphicsPath::Flatten()(), that accomplishes something called "flattening" on a path. However,
      // what GDI+ "flattening" actually does is subdivide the curve into line segments, where the number
      // of line segments varies depending on the curvness of the segment. The gaussian graphics model
      // called "flatten path"  is much less flexible: there isn't a fixed number of line segments
      // generated by an actual curve segment in the path; the flatten path operation instead accepts a
      // parameter that defines the maximum distance between actual points on the curve and the line
      // segments that are generated by their approximation.

      // Flattening a path is rarely a useful operation, so it is not implemented.

      var lightweightMatrix = new Matrix();
      lightweightMatrix.Dispose();
    }

    //*********************************************************************************************
    // Add a bezier arc with absolute coordinates
    //*********************************************************************************************
    internal static void curveto(ExecutionContext ps)
    {
      // Operands from bottom to top are x1 y1 x2 y2 x3 y3: two control points followed by the end
      // point.
      double x1 = ps.ReadNumber(-6);
      double y1 = ps.ReadNumber(-5);
      double x2 = ps.ReadNumber(-4);
      double y2 = ps.ReadNumber(-3);
      double x3 = ps.ReadNumber(-2);
      double y3 = ps.ReadNumber(-1);

      ps.GraphicState.CurveTo(x1, y1, x2, y2, x3, y3);
      ps.PopOp(6);
    }

    //*********************************************************************************************
    // Add a bezier arc with relative coordinates
    //*********************************************************************************************
    internal static void rcurveto(ExecutionContext ps)
    {
      // Same six-operand layout as curveto, but given relative to the current point; the
      // conversion is left to GraphicState.RCurveTo.
      double x1 = ps.ReadNumber(-6);
      double y1 = ps.ReadNumber(-5);
      double x2 = ps.ReadNumber(-4);
      double y2 = ps.ReadNumber(-3);
      double x3 = ps.ReadNumber(-2);
      double y3 = ps.ReadNumber(-1);
      ps.GraphicState.RCurveTo(x1, y1, x2, y2, x3, y3);
      ps.PopOp(6);
    }

    //*********************************************************************************************
    // Close the current path
    //*********************************************************************************************
    internal static void closepath(ExecutionContext ps)
    {
      ps.GraphicState.ClosePath(true);
    }

    //*********************************************************************************************
    // Reverse the current path
    //*********************************************************************************************
    internal static void reversepath(ExecutionContext ps)
    {
      ps.GraphicState.path.Reverse();
    }

    //*********************************************************************************************
    // Make a path matching the current clipping area
    //*********************************************************************************************
    internal static void clippath(ExecutionContext ps)
    {
      // The default clip rectangle is taken from the output device and turned into a closed
      // four-point rectangle path.
      Point2d p1 = new Point2d();
      Point2d p2 = new Point2d();

      // p1 and p2 receive two opposite corners of the device's default clip area.
      ps.GraphicState.device.DefaultClip(out p1.x, out p1.y, out p2.x, out p2.y);

      ps.GraphicState.NewPath();
      // The points are written straight into the path object rather than through
      // GraphicState.MoveTo and LineTo, so they are stored exactly as the device returned them.
      ps.GraphicState.path.MoveTo(new Point2d(p1.x, p1.y));
      ps.GraphicState.path.LineTo(new Point2d(p2.x, p1.y));
      ps.GraphicState.path.LineTo(new Point2d(p2.x, p2.y));
      ps.GraphicState.path.LineTo(new Point2d(p1.x, p2.y));
      // CloseAll marks each subpath in the path as closed, which closes the rectangle.
      ps.GraphicState.path.CloseAll();
    }

    //*********************************************************************************************
    // Return bounding box of the current path in user space
    //*********************************************************************************************
    internal static void pathbbox(ExecutionContext ps)
    {
      // Every stored point is added to the box, including curve control points, so for curves the
      // box can be larger than the curve itself.
      var subpaths = ps.GraphicState.path.SubPaths;
      var ext = new Extents2d();
      for (int n = 0; n < subpaths.Count; n++)
      {
        var subpath = subpaths[n];
        for (int i = 0; i < subpath.Points.Count; i++)
          ext.Append((Point2d)subpath.Points[i]);
      }
      // An empty path adds no points, which leaves the extents invalid and raises nocurrentpoint.
      if (!ext.Valid)
        throw new Stop(PostScriptError.nocurrentpoint, "pathbbox => no path defined");

      // The stored points are mapped back through the inverse of the current transformation
      // matrix; each corner object is transformed in place inside the array.
      Matrix2d imatrix = ps.GraphicState.ctm.Inverse;
      Point2d[] corners = { new Point2d(ext.Left, ext.Bottom), new Point2d(ext.Right, ext.Bottom), new Point2d(ext.Right, ext.Top), new Point2d(ext.Left, ext.Top) };
      foreach (Point2d c in corners)
        ((Geometry2d)c).Transform(imatrix);

      // All four corners of the device box go back to user space, as a rotation or skew moves
      // each of them; the result is the box around them.
      ps.PushOp(new TReal(corners.Min(c => c.x)));
      // The results are pushed as llx lly urx ury, so ury ends up on top.
      ps.PushOp(new TReal(corners.Min(c => c.y)));
      ps.PushOp(new TReal(corners.Max(c => c.x)));
      ps.PushOp(new TReal(corners.Max(c => c.y)));
    }

    //*********************************************************************************************
    // Not yet implemented
    //*********************************************************************************************
    internal static void initclip(ExecutionContext ps) { }

    //*********************************************************************************************
    // Not yet implemented
    //*********************************************************************************************
    internal static void clip(ExecutionContext ps) { }

    //*********************************************************************************************
    // Not yet implemented
    //*********************************************************************************************
    internal static void eoclip(ExecutionContext ps) { }

    //*********************************************************************************************
    // Send the points to the specified procedures
    //*********************************************************************************************
    internal static void pathforall(ExecutionContext ps)
    {
      // The four procedures are read before anything is popped. The order from bottom to top is
      // move, line, curve, close.
      TArray moveproc = ps.ReadProcedure(-4);
      TArray lineproc = ps.ReadProcedure(-3);
      TArray curveproc = ps.ReadProcedure(-2);
      TArray closeproc = ps.ReadProcedure(-1);
      // The procedures are popped before any of them runs, so the procedures work on a stack
      // without them.
      ps.PopOp(4);

      Path path = ps.GraphicState.path;

      // we are mapping the graphics path's x,y coordinates back to user space
      Matrix2d imatrix = ps.GraphicState.ctm.Inverse; // only need this for pathforall

      int sp, cnt;
      PathPoint p1, p2, p3;
      PathPointType type;

      // process each subpath
      for (sp = 0; sp < path.SubPaths.Count; sp++)
      {
        SubPath subpath = path.SubPaths[sp];
        cnt = subpath.Points.Count;
        if (cnt > 0)
        {
          // A copy is transformed, so the stored path keeps its own coordinates while the
          // procedures receive user-space values.
          p1 = new PathPoint(subpath.Points[0]);

          ((Geometry2d)p1).Transform(imatrix);
          ps.PushOp(new TReal(p1.x));
          ps.PushOp(new TReal(p1.y));
          moveproc.Exec(ps);

          // The loop is driven by each point's Type: a LineTo point consumes the next point, and a
          // CurveTo point consumes the next three. It ends when i reaches the subpath's last
          // point.
          for (int i = 0; i < cnt - 1; )
          {
            type = subpath.Points[i].Type;
            if (type == PathPointType.LineTo)
            {
              p1 = new PathPoint(subpath.Points[i + 1]);
              ((Geometry2d)p1).Transform(imatrix);

              ps.PushOp(new TReal(p1.x));
              ps.PushOp(new TReal(p1.y));
              lineproc.Exec(ps);
              i++;
            }
            else if (type == PathPointType.CurveTo)
            {
              // The two control points and the end point are pushed as six reals, x before y,
              // ending with y3 on top.
              p1 = new PathPoint(subpath.Points[i + 1]);
              p2 = new PathPoint(subpath.Points[i + 2]);
              p3 = new PathPoint(subpath.Points[i + 3]);
              ((Geometry2d)p1).Transform(imatrix);
              ((Geometry2d)p2).Transform(imatrix);
              ((Geometry2d)p3).Transform(imatrix);

              ps.PushOp(new TReal(p1.x));
              ps.PushOp(new TReal(p1.y));
              ps.PushOp(new TReal(p2.x));
              ps.PushOp(new TReal(p2.y));
              ps.PushOp(new TReal(p3.x));
              ps.PushOp(new TReal(p3.y));
              curveproc.Exec(ps);
              i += 3;
            }
          }
          // The close procedure is called with no operands, after the subpath's last segment.
          if (subpath.Closed)
          {
            closeproc.Exec(ps);
          }
        }
      }
    }

  	//*********************************************************************************************
    // Clip the display clip region to the intersection of the the old clipping area and that
    // area bounded  by a  rectangle
    //*********************************************************************************************
    internal static void rectclip(ExecutionContext ps)
    {
      // A number on top means the four-number form x y width height; anything else counts as one
      // operand and only that is removed.
      TAny op = ps.PeekOp(-1);
      if (op is TNumber)
      {
        // Four operands
        ps.PopOp(4);
      }
      else
      {
        // a path specified
        ps.PopOp(1);
      }

      // don't really do anything
    }
  	//*********************************************************************************************
    internal static void Register(Interpreter i)
    {
      // Each operator name maps to its static method; the interpreter calls these through
      // OperandDelegate.
      i.RegisterSystemOp("newpath", new OperandDelegate(newpath));
      i.RegisterSystemOp("currentpoint", new OperandDelegate(currentpoint));
      i.RegisterSystemOp("moveto", new OperandDelegate(moveto));
      i.RegisterSystemOp("lineto", new OperandDelegate(lineto));
      i.RegisterSystemOp("rlineto", new OperandDelegate(rlineto));
      i.RegisterSystemOp("rmoveto", new OperandDelegate(rmoveto));
      i.RegisterSystemOp("arc", new OperandDelegate(arc));
      i.RegisterSystemOp("arcn", new OperandDelegate(arcn));
      i.RegisterSystemOp("arcto", new OperandDelegate(arcto));
      i.RegisterSystemOp("curveto", new OperandDelegate(curveto));
      i.RegisterSystemOp("rcurveto", new OperandDelegate(rcurveto));
      i.RegisterSystemOp("closepath", new OperandDelegate(closepath));
      i.RegisterSystemOp("flattenpath", new OperandDelegate(flattenpath));
      i.RegisterSystemOp("reversepath", new OperandDelegate(reversepath));
      i.RegisterSystemOp("clippath", new OperandDelegate(clippath));
      i.RegisterSystemOp("pathbbox", new OperandDelegate(pathbbox));
      i.RegisterSystemOp("initclip", new OperandDelegate(initclip));
      i.RegisterSystemOp("clip", new OperandDelegate(clip));
      i.RegisterSystemOp("eoclip", new OperandDelegate(eoclip));
      i.RegisterSystemOp("pathforall", new OperandDelegate(pathforall));
      i.RegisterSystemOp("rectclip", new OperandDelegate(rectclip));
    }

  }
  //*************************************************************************************************
  //*************************************************************************************************
  public class PathPoint : Point2d
  {
    /// <summary>
    /// Type says which segment starts at this point; the last point of a subpath keeps None until
    /// another segment is added after it.
    /// </summary>
    PathPointType type;

    public PathPoint() { }
    /// <summary>
    /// The copy constructor copies the coordinates through the base class and keeps the segment
    /// type; pathforall and SubPath use it to get independent copies.
    /// </summary>
    public PathPoint(PathPoint pt)
      : base((Point2d)pt)
    {
      this.type = pt.type;
    }
    public PathPoint(double x, double y, PathPointType type)
    {
      this.x = x;
      this.y = y;
      this.type = type;
    }

    /// <summary>
    /// Path.LineTo and Path.CurveTo change this on the existing last point when a segment is
    /// appended.
    /// </summary>
    public PathPointType Type
    {
      get { return type; }
      set { type = value; }
    }
  }
  //*************************************************************************************************
  //*************************************************************************************************
  public class SubPath
  {
    /// <summary>
    /// Closed is set by Path.ClosePath or CloseAll and makes AppendToGraphicsPath close the figure.
    /// </summary>
    public bool Closed = false;
    public List<PathPoint> Points = new List<PathPoint>();

    public SubPath() { }

    /// <summary>
    /// Deep copy: each point is copied into a new PathPoint, so changes to the copy do not affect
    /// the source.
    /// </summary>
    public SubPath(SubPath sp)
    {
      foreach (PathPoint p in sp.Points)
        Points.Add(new PathPoint(p));
      Closed = sp.Closed;
    }

    /// <summary>
    /// The current point is the last point stored; an empty subpath raises nocurrentpoint.
    /// </summary>
    public PathPoint CurrentPoint
    {
      get
      {
        if (Points.Count == 0)
          throw new Stop(PostScriptError.nocurrentpoint, "no current point defined");
        return Points[Points.Count - 1];
      }
    }

    public void Clear()
    {
      Points.Clear();
    }

    /// <summary>
    /// Adds this subpath to a GraphicsPath as one figure, turning each LineTo point into a line and
    /// each CurveTo point into a Bezier with the three points after it.
    /// </summary>
    internal void AppendToGraphicsPath(GraphicsPath res)
    {
      int cnt = Points.Count;
      int n, i;
      PathPointType type;

      // A subpath with fewer than two points, such as a lone moveto, has no segment and adds
      // nothing.
      if (cnt < 2)
        return;

      // StartFigure keeps this subpath from being joined to the previous figure in res.
      res.StartFigure();
      n = cnt - 1;
      i = 0;
      // The walk stops at the last point, whose type starts no segment. Coordinates are narrowed
      // to float because GraphicsPath works in single precision.
      while (i < n)
      {
        type = Points[i].Type;
        if (type == PathPointType.LineTo)
        {
          res.AddLine((float)Points[i].x, (float)Points[i].y, (float)Points[i + 1].x, (float)Points[i + 1].y);
          i++;
        }
        else if (type == PathPointType.CurveTo)
        {
          res.AddBezier
            ((float)Points[i].x, (float)Points[i].y,
              (float)Points[i + 1].x, (float)Points[i + 1].y,
              (float)Points[i + 2].x, (float)Points[i + 2].y,
              (float)Points[i + 3].x, (float)Points[i + 3].y);
          i += 3;
        }
        else
          throw new System.Exception("Invalid point type in AppendToGraphicsPath()");

      }
      // CloseFigure adds the closing edge from the last point back to the figure's start.
      if (Closed)
        res.CloseFigure();
    }
  }

  //*************************************************************************************************
  //*************************************************************************************************
  public class Path
  {
    /// <summary>
    /// Subpaths are kept in drawing order; the last one is the one that new segments extend.
    /// </summary>
    List<SubPath> subpaths = new List<SubPath>();

    public Path()
    {
    }
    public Path(Path p)
    {
      foreach (SubPath subpath in p.subpaths)
        subpaths.Add(new SubPath(subpath));
    }

    public List<SubPath> SubPaths
    {
      get { return subpaths; }
    }

    /// <summary>
    /// The last subpath; an empty path raises nocurrentpoint, so LineTo and CurveTo fail in the
    /// same way when nothing has been started.
    /// </summary>
    public SubPath CurrentSubPath
    {
      get
      {
        int count = subpaths.Count;
        if (count == 0)
          throw new Stop(PostScriptError.nocurrentpoint, "no current point exists");
        return subpaths[count - 1];
      }
    }

    public PathPoint CurrentPoint
    {
      get { return CurrentSubPath.CurrentPoint; }
    }

    /// <summary>
    /// A moveto either reuses the last subpath or appends a new one, then stores the start point
    /// with type None.
    /// </summary>
    public void MoveTo(Point2d pt)
    {
      // A last subpath with fewer than two points holds only a previous moveto or nothing, so it
      // is cleared and reused. Example: moveto(0,0) followed by moveto(5,5) leaves a single
      // subpath holding only (5,5).
      if (subpaths.Count > 0 && CurrentSubPath.Points.Count < 2)
      {
        CurrentSubPath.Clear();
      }
      else
      {
        subpaths.Add(new SubPath());
      }
      CurrentSubPath.Points.Add(new PathPoint(pt.x, pt.y, PathPointType.None));
    }
    /// <summary>
    /// The old last point is marked as the start of a line, and the new end point becomes the last
    /// point.
    /// </summary>
    public void LineTo(Point2d pt)
    {
      CurrentPoint.Type = PathPointType.LineTo;
      CurrentSubPath.Points.Add(new PathPoint(pt.x, pt.y, PathPointType.None));
    }
    /// <summary>
    /// Marks the old last point as a curve start, then appends two CurveCtrl points and the end
    /// point. This keeps the rule that a CurveTo point is followed by exactly three points.
    /// </summary>
    public void CurveTo(Point2d p1, Point2d p2, Point2d p3)
    {
      CurrentPoint.Type = PathPointType.CurveTo;
      SubPath sp = CurrentSubPath;
      sp.Points.Add(new PathPoint(p1.x, p1.y, PathPointType.CurveCtrl));
      sp.Points.Add(new PathPoint(p2.x, p2.y, PathPointType.CurveCtrl));
      sp.Points.Add(new PathPoint(p3.x, p3.y, PathPointType.None));
    }
    /// <summary>
    /// Returns the first point of the subpath it closes, or null when there is nothing to close.
    /// </summary>
    public Point2d ClosePath()
    {
      if (subpaths.Count == 0)
        return null;
      SubPath subpath = CurrentSubPath;
      // Closing needs at least one segment, and a subpath that is already closed is left as it is
      // and gives null.
      if (subpath.Points.Count < 2 || subpath.Closed)
        return null;
      subpath.Closed = true;
      // The caller receives the subpath's start point, where the path returns to after closing.
      return subpath.Points[0];
    }

    /// <summary>
    /// Marks each subpath as closed, whatever its point count.
    /// </summary>
    public void CloseAll()
    {
      foreach (SubPath sp in subpaths)
        sp.Closed = true;
    }
    public void Clear()
    {
      subpaths.Clear();
    }
    public void Reverse()
    {
      throw new NotImplementedException("Path reverse not yet implemented");
    }
    /// <summary>
    /// Builds a new GraphicsPath on each call with one figure per subpath. GraphicsPath is
    /// disposable, so the caller owns the result.
    /// </summary>
    public GraphicsPath ToGraphicsPath()
    {
      GraphicsPath res = new GraphicsPath();
      foreach (SubPath p in subpaths)
        p.AppendToGraphicsPath(res);
      return res;
    }
  }
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  public class TReal : TNumber
  {
    /// <summary>
    /// Holds the number in double precision; it can be changed through the RealValue setter.
    /// </summary>
    double val;

    public TReal(double v)
    {
      val = v;
      // Reals are literals, so executing one pushes it as data.
      Literal = true;
    }
    public override double RealValue
    {
      get { return val; }
      set { val = value; }
    }
    /// <summary>
    /// The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
    /// </summary>
    public override int IntValue
    {
      get { return (int)val; }
    }
    public override bool IsReal()
    {
      return true;
    }
    public override void Exec(ExecutionContext ps)
    {
      ps.PushOpClone(this);
    }
    /// <summary>
    /// The invariant format keeps at most four decimals and drops trailing zeros: 3.14159 prints as
    /// "3.1416" and 2.0 prints as "2".
    /// </summary>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0:0.####}", val);
    }
    public override object Clone()
    {
      return new TReal(val);
    }
    public override string CVSString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0:0.####}", val);
    }
    public override string TypeString
    {
      get { return "realtype"; }
    }
  }
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  //*************************************************************************************************
  internal class TSave : TComposite
  {
    /// <summary>
    /// vmdata is the snapshot list held by this save object; it is exposed unchanged through
    /// VMData.
    /// </summary>
    public List<object> vmdata;
    bool globalmode = false;
    bool arraypackingmode = false;
    /// <summary>
    /// RegisterCompositeData links the new object with the given virtual memory before its fields
    /// are set. The two mode flags record the settings that belong to this save.
    /// </summary>
    public TSave(VirtualMemory where, List<object> vmdata, bool globalmode, bool arraypackmode)
    {
      RegisterCompositeData(where, this);
      this.vmdata = vmdata;
      this.globalmode = globalmode;
      this.arraypackingmode = arraypackmode;
    }

    /// <summary>
    /// Raises typecheck with the actual type name when the operand is not a save object.
    /// </summary>
    public static TSave Cast(TAny t)
    {
      TSave p = t as TSave;
      if (!(t is TSave))
        throw new Stop(PostScriptError.typecheck, "Save object expected but got " + t.TypeString);
      return p;
    }
    public bool GlobalMode
    {
      get { return globalmode; }
      set { globalmode = value; }
    }
    public bool ArrayPackingMode
    {
      get { return arraypackingmode; }
      set { arraypackingmode = value; }
    }

    public override void Exec(ExecutionContext ps)
    {
      ps.PushOpClone(this);
    }
    public List<object> VMData
    {
      get { return vmdata; }
    }
    public override string TypeString
    {
      get { return "savetype"; }
    }
    public override string ToString()
    {
      return "-save-";
    }
    /// <summary>
    /// Returns the same instance, so dup or copy of a save object leaves references to one shared
    /// object.
    /// </summary>
    public override object Clone()
    {
      return this;
    }
  }
  //*************************************************************************************************
  //*************************************************************************************************
  public class OpStack
  {
    public static void pop(ExecutionContext ps)
    {
      ps.PopOp(1);
    }

    public static void dup(ExecutionContext ps)
    {
      // The top item is cloned through PushOpClone, so the duplicate is a separate operand object.
      TAny val = (ps.PeekOp(-1)); // the value is on top
      ps.PushOpClone(val);
    }

    public static void exch(ExecutionContext ps)
    {
      // on entry: on top is val2, followed by value1
      TAny val2 = (ps.PeekOp(-1)); // the value is on top
      TAny val1 = (ps.PeekOp(-2)); // the value below the top

      // Both values are read before the pop, then pushed back in reverse order.
      ps.PopOp(2);
      ps.PushOp(val2);
      ps.PushOp(val1);
    }

    public static void clear(ExecutionContext ps)
    {
      ps.OpStack.Clear();
    }

    public static void mark(ExecutionContext ps)
    {
      ps.PushOp(new TMark());
    }
    /// <summary>
    /// Counts items from the top down to the nearest mark, not counting the mark itself. Example:
    /// mark 1 2 3 gives 3. With no mark, unmatchedmark is raised.
    /// </summary>
    internal static int InternalCountToMark(ExecutionContext ps)
    {
      int cnt = 0;
      for (int i = ps.OpStack.Count - 1; i >= 0; i--)
      {
        if (ps.OpStack[i] is TMark)
          return cnt;
        cnt++;
      }
      throw new Stop(PostScriptError.unmatchedmark, "no matching mark was found");
    }
    public static void counttomark(ExecutionContext ps)
    {
      ps.PushOp(new TInt(OpStack.InternalCountToMark(ps)));
    }
    public static void cleartomark(ExecutionContext ps)
    {
      int cnt = OpStack.InternalCountToMark(ps);
      // One more than the count is popped, so the mark is removed as well.
      ps.PopOp(cnt + 1);
    }

    // number copy  => any1 ... any<number> any1 ... any<number>   
    // array<1> array<2> copy => subarray<1>    
    //dict<1> dict<2> copy => dict<2> 
    //string1 string2 copy => substring2  
    public static void count(ExecutionContext ps)
    {
      // The count is taken before the new integer is pushed, so it does not include itself.
      ps.PushOp(new TInt(ps.OpStack.Count));
    }
    public static void index(ExecutionContext ps)
    {
      // cnt is the integer on top; the item cnt positions below the item under it is copied.
      // Example: a b c 1 index pops the 1 and pushes a clone of b, and 0 index duplicates c.
      int cnt = (ps.ReadInt(-1));
      TAny val = (ps.PeekOp(-2 - cnt)); // the value is on top
      ps.PopOp(1);
      ps.PushOpClone(val);
    }
    public static void copy(ExecutionContext ps)
    {
      TAny val = ps.PeekOp(-1);

      // The integer form is checked first, before the array, dictionary and string forms.
      TInt ival = val as TInt;
      // is the top argument is an integer
      if (ival != null)
      {
        // there are n operands preceding the int
        int n = ival.IntValue;
        // After the count is popped, PeekOp(-n) moves up by one with each push. Example: a b c 2
        // copy peeks b, giving a b c b, then peeks c, giving a b c b c. A count of 0 only removes
        // the integer.
        ps.PopOp(1);
        for (int x = 0; x < n; x++)
        {
          TAny dval = ps.PeekOp(-n);
          TAny cval = (TAny)dval.Clone();
          ps.PushOp(cval);
        }
        return;
      }

      // is the top two operands are arrays
      if (val is TArray)
      {
        // The source is the second item and the destination is the top item; both must be arrays.
        TArray sarray = ps.PeekOp(-2) as TArray;
        TArray darray = ps.PeekOp(-1) as TArray;
        if (sarray == null || darray == null)
          throw new Stop(PostScriptError.typecheck, "copy => Array expected");
        // Only the first source-length elements of the destination are filled, and that subarray
        // is the result left on the stack.
        TArray dstArray = darray.SubArray(0, sarray.Length);
        int i = 0;
        foreach (object obj in sarray.RawArray)
        {
          // Composite elements are copied with CompositeClone and simple ones with Clone, so each
          // copied element is a new object.
          if (obj is TComposite)
            dstArray.Put(i, (TAny)((TComposite)obj).CompositeClone());
          else
            dstArray.Put(i, (TAny)((TAny)obj).Clone());
          i++;
        }
        ps.PopOp(2);
        ps.PushOp(dstArray); // left the destination
        return;
      }
      if (val is TDict)
      {
        // Every source entry is stored in the destination dictionary, replacing equal keys. The
        // destination itself is pushed back as the result.
        TDict sdict = ps.PeekOp(-2) as TDict;
        TDict ddict = ps.PeekOp(-1) as TDict;
        if (sdict == null || ddict == null)
          throw new Stop(PostScriptError.typecheck, "copy => dict expected as op.");
        foreach (System.Collections.DictionaryEntry entry in sdict.Hashtable)
        {
          if (entry.Value is TComposite)
            ddict.Put(entry.Key as TAny, (entry.Value as TComposite).CompositeClone());
          else
            ddict.Put(entry.Key as TAny, (entry.Value as TAny).Clone() as TAny);
        }
        ps.PopOp(2);
        ps.PushOp(ddict); // left the destination
        return;
      }
      if (val is TString)
      {
        TString sstring = ps.PeekOp(-2) as TString;
        TString dstring = ps.PeekOp(-1) as TString;
        if (sstring == null || dstring == null)
          throw new Stop(PostScriptError.typecheck, "copy => string expected as op.");
        // As with arrays, the result is the leading part of the destination whose length matches
        // the source, filled character by character.
        TString sstr = (TString)dstring.SubString(0, sstring.Length);
        int i = 0;
        foreach (char cc in sstring.RawString)
        {
          sstr.Put(i, cc);
          i++;
        }
        ps.PopOp(2);
        ps.PushOp(sstr);
        return;
      }

      throw new Stop(PostScriptError.typecheck, "copy => unexpected operand");
    }
    // any1 ... any<n> j  => any<j+i> ... any<n> any1 ... any<j>
    public static void roll(ExecutionContext ps)
    {
      // i is the shift count j on top, and n is the number of items to roll, just below it.
      int i = ps.ReadInt(-1);
      int n = (int)(ps.ReadInt(-2));
      /*
	The absolute value of the integer operand j must not be greater than the
    integer operand n, or else a rangecheck error will occur. If j is positive,
    each group of j operand elements is rolled upward n positions on the stack
    as shown in this example:
      1 2 3 4 5 6 7 8  3  roll   =>   1 2 6 7 8 3 4 5
    The opposite rotation occurs when j is negative. For example,
      1 2 3 4 5 6 7 8  -3  roll   =>   1 2 4 5 6 7 8 3      
      */
      if (n < 0)
        throw new Stop(PostScriptError.rangecheck, "roll => n cannot be negative");
      // Rolling zero items only removes the two integer operands.
      if (n == 0)
      {
        ps.PopOp(2);
        return;
      }
      // The n items must lie below the two integer operands, which is why the limit is Count - 2.
      if (n > ps.OpStack.Count - 2)
        throw new Stop(PostScriptError.rangecheck, "roll => n exceeds the number of operands on the stack");
      TAny[] vals = new TAny[n]; // values removed from stack
      int newn;
      // vals holds the n items from bottom to top, so vals[0] is the deepest.
      for (int x = 0; x < n; x++)
        vals[x] = (ps.PeekOp(-2 - n + x)); // read them into array

      // newn is the index of the item that becomes the new bottom. Example: a b c 3 1 roll gives
      // newn = -1, which wraps to 2, so the order pushed is c a b. With -1 as the shift, newn = 1
      // and the result is b c a.
      newn = -i; // normalize shift to rotate right
      // Shifts larger than n wrap around: with n = 3, a shift of 7 reduces to newn = 2, the same
      // as a shift of 1.
      while (newn < 0)
        newn += vals.Length;
      while (newn >= vals.Length)
        newn -= vals.Length;

      // all of the first shift values should be read first and placed
      // continue until there are then shift values that remain
      ps.PopOp(n + 2);
      // The pushes start at vals[newn] and wrap around through the array once, so each item is
      // pushed exactly once.
      for (int x = 0; x < vals.Length; x++)
      {
        ps.PushOp(vals[newn]);
        newn = (newn + 1) % vals.Length;
      }
    }

    //*********************************************************************************************
    //*********************************************************************************************
    internal static void Register(Interpreter i)
    {
      i.RegisterSystemOp("pop", new OperandDelegate(pop));
      i.RegisterSystemOp("exch", new OperandDelegate(exch));
      i.RegisterSystemOp("dup", new OperandDelegate(dup));
      i.RegisterSystemOp("copy", new OperandDelegate(copy));
      i.RegisterSystemOp("index", new OperandDelegate(index));
      i.RegisterSystemOp("roll", new OperandDelegate(roll));
      i.RegisterSystemOp("clear", new OperandDelegate(clear));
      i.RegisterSystemOp("count", new OperandDelegate(count));
      i.RegisterSystemOp("mark", new OperandDelegate(mark));
      // "[" and "<<" both push a plain mark, so array and dictionary construction begin the same
      // way as mark.
      i.RegisterSystemOp("[", new OperandDelegate(mark));
      i.RegisterSystemOp("cleartomark", new OperandDelegate(cleartomark));
      i.RegisterSystemOp("counttomark", new OperandDelegate(counttomark));
      i.RegisterSystemOp("<<", new OperandDelegate(mark));
    }

  }
}
