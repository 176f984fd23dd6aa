/*
 * Turns an open contour into a tool path for cutting bevelled edges with a tilted tool. Each
 * segment is offset twice, once for the top surface and once for the bottom surface, by distances
 * that depend on its bevel side, chamfer and tool radius. The tool vector at a point runs from the
 * top offset to the bottom offset at depth -thickness. Compute runs a fixed pipeline over a list
 * of OffsetInfo records that each stage mutates or replaces in turn: offset the segments, join
 * neighbouring offsets, mark corners that need a loop, derive tool vectors, split segments for
 * extension pieces, and build the corner loop polylines. A fresh PartPoly is then emitted along
 * the top offset curve, with a ToolDir on each point and its tool vector lengths adjusted. The
 * stages must run in this order, because each one reads fields that only the earlier stages fill.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
  public class BevelPolyGenerator
  {

    /// <summary>
    /// Largest distance allowed between the midpoint of a top-arc interval and its chord before
    /// RecursiveDivideToolVectors bisects the interval again. It is in the same length units as the
    /// geometry.
    /// </summary>
    static double flattenMaxDeviation = 0.01;
    /// <summary>
    /// One degree in radians. It is the largest angle allowed between the midpoint tool vector and
    /// the interval's start vector before bisection.
    /// </summary>
    static double flattenMaxDeltaAngle = (Math.PI / 180.0) * 1.0f;

    /// <summary>
    /// Working record for one contour segment. The untrimmed arcs are the raw top and bottom
    /// offsets, and the trimmed arcs are those offsets after being joined to their neighbours.
    /// contourArc is a copy of the source segment, and pointData is a copy of the segment's start
    /// point, whose chamfer angles may be negated. The vectors are the tool directions at each end,
    /// and the modes say whether each end is a loop corner.
    /// </summary>
    class OffsetInfo
    {
      public Arc2d topTrimmedArc;
      public Arc2d topUnTrimmedArc;
      public Arc2d bottomTrimmedArc;
      public Arc2d bottomUnTrimmedArc;
      public Arc2d contourArc;
      public PartPoint pointData;
      public Vector3d StartVector;
      public Vector3d EndVector;
      public CornerMode StartMode = CornerMode.Interpolate;
      public CornerMode EndMode = CornerMode.Interpolate;
      public bool IsExtensionSegment = false;

      public OffsetInfo()
      {
      }

      /// <summary>
      /// Deep copy. contourArc and pointData are copied without a null check, so both must be set.
      /// IsExtensionSegment is not copied, so every copy starts as false until ExtendForLoops sets
      /// it again.
      /// </summary>
      public OffsetInfo(OffsetInfo toCopy)
      {
        topTrimmedArc = CopyArc(toCopy.topTrimmedArc);
        topUnTrimmedArc = CopyArc(toCopy.topUnTrimmedArc);
        bottomTrimmedArc = CopyArc(toCopy.bottomTrimmedArc);
        bottomUnTrimmedArc = CopyArc(toCopy.bottomUnTrimmedArc);
        contourArc = new Arc2d(toCopy.contourArc);
        pointData = new PartPoint(toCopy.pointData);
        StartVector = CopyVector(toCopy.StartVector);
        EndVector = CopyVector(toCopy.EndVector);
        StartMode = toCopy.StartMode;
        EndMode = toCopy.EndMode;
      }

      Arc2d CopyArc(Arc2d a)
      {
        if (a == null)
          return null;
        else
          return new Arc2d(a);
      }

      Vector3d CopyVector(Vector3d v)
      {
        if (v == null)
          return null;
        else
          return new Vector3d(v);
      }
    }

    /// <summary>
    /// Interpolate marks an ordinary junction. DetectLoopCorners assigns the OuterLoop values
    /// according to the BevelEnum of the segment on each side of a corner that needs a loop.
    /// </summary>
    public enum CornerMode
    {
      Interpolate,
      OuterLoopTopBevel,
      OuterLoopBotBevel,
      InnerLoopTopBevel,
      InnerLoopBotBevel,
      OuterLoopStraightBevel,
      InnerLoopStraightBevel
    }

    /// <summary>
    /// Main entry point. reversed moves the offsets to the other side of the contour, and maxTilt
    /// is the tool tilt from vertical at which a corner gets a loop. loopInfo on a point disables a
    /// loop at -1 and forces one at values of 0 or more, and off limits loops to points with
    /// loopInfo of 0 or more. turnangle is the minimum turn needed at a corner, and loopminradius
    /// is the radius of the loop arcs.
    /// </summary>
    public static PartPoly Compute(PartPoly ply, double toolRadius, double thickness, bool reversed, double maxTilt, bool speedByThickness, bool forceloops = false, double loopminradius = 0, double turnangle =0, bool off=false)
    {
      // Only open polylines are accepted, because every stage treats the first and last segments
      // as ends with no wrap-around junction.
      if (ply.Closed)
        throw new Exception("bhfbhhef");

      List<Tuple<double, double>> ofdists = new List<Tuple<double, double>>();
      // An open polyline has NodeCount-1 segments, and each takes its bevel side and chamfer from
      // its start point. Item1 of each tuple is the top offset and Item2 the bottom offset.
      for (int pn = 0; pn < ply.NodeCount - 1; pn++)
      {
        PartPoint p = ply[pn];
        PartPoint pnext = ply[pn + 1];
        Tuple<double, double> t = CalcBevelOffsetDist(ply[pn].BevelEnum, toolRadius, thickness, p.Chamfer);
        ofdists.Add(t);
      }

      List<OffsetInfo> offsetInfos = ComputeOffsetInfos(ply, reversed, ofdists);
      ComputeTrimmedArcs(offsetInfos, toolRadius);
      DetectLoopCorners(offsetInfos, maxTilt, thickness, reversed, forceloops, off, turnangle);
      ComputeToolVectors(offsetInfos, thickness);
      // ExtendForLoops returns a new list, so every later stage works on offsetInfosWithExt rather
      // than on offsetInfos.
      List<OffsetInfo> offsetInfosWithExt = ExtendForLoops(offsetInfos, thickness);
      // A negative radius is clamped to zero. A radius of zero makes CalcOuterLoop2 build the
      // simple two-arc overshoot instead of a rounded loop.
      if(loopminradius<0)
        loopminradius=0;
      InsertOuterLoops(offsetInfosWithExt, reversed, thickness, loopminradius);
      PartPoly res = GenerateNewPartPoly(offsetInfosWithExt, thickness, maxTilt);
      // The result is a fresh poly, so the contour flags are copied over from the input here.
      res.ContourFlags = ply.ContourFlags;
      ChompToolVectorsForSpeedByEdge(res, speedByThickness);
      return res;
    }

    static List<OffsetInfo> AddPerpVectorsForLoops(List<OffsetInfo> offsetInfos, double thickness)
    {
      List<OffsetInfo> resultOIs = new List<OffsetInfo>();

      for (int i = 0; i < offsetInfos.Count; i++)
      {
        OffsetInfo oi = offsetInfos[i];
        Arc2d topArc = oi.topTrimmedArc;
        List<double> topSplits = new List<double>();
        List<double> botSplits = new List<double>();

        switch (oi.StartMode)
        {
          case CornerMode.OuterLoopBotBevel:
          case CornerMode.InnerLoopTopBevel:
          case CornerMode.InnerLoopStraightBevel:
            topSplits.Add(oi.topTrimmedArc.Param(oi.topTrimmedArc.ClosestPoint(oi.bottomTrimmedArc.Start)));
            botSplits.Add(oi.bottomTrimmedArc.Param(oi.bottomTrimmedArc.ClosestPoint(oi.topTrimmedArc.Start)));
            break;
          case CornerMode.OuterLoopTopBevel:
          case CornerMode.InnerLoopBotBevel:
          case CornerMode.OuterLoopStraightBevel:
            topSplits.Add(oi.topTrimmedArc.Param(oi.topTrimmedArc.ClosestPoint(oi.bottomTrimmedArc.Start)));
            botSplits.Add(oi.bottomTrimmedArc.Param(oi.bottomTrimmedArc.ClosestPoint(oi.topTrimmedArc.Start)));
            break;
          default:
            break;
        }
        switch (oi.EndMode)
        {
          case CornerMode.OuterLoopBotBevel:
          case CornerMode.InnerLoopTopBevel:
          case CornerMode.InnerLoopStraightBevel:
            topSplits.Add(oi.topTrimmedArc.Param(oi.topTrimmedArc.ClosestPoint(oi.bottomTrimmedArc.End)));
            botSplits.Add(oi.bottomTrimmedArc.Param(oi.bottomTrimmedArc.ClosestPoint(oi.topTrimmedArc.End)));
            break;
          case CornerMode.OuterLoopTopBevel:
          case CornerMode.InnerLoopBotBevel:
          case CornerMode.OuterLoopStraightBevel:
            topSplits.Add(oi.topTrimmedArc.Param(oi.topTrimmedArc.ClosestPoint(oi.bottomTrimmedArc.End)));
            botSplits.Add(oi.bottomTrimmedArc.Param(oi.bottomTrimmedArc.ClosestPoint(oi.topTrimmedArc.End)));
            break;
          default:
            break;
        }

        if (topSplits.Count == 0)
        {
          resultOIs.Add(oi);
        }
        else
        {
          List<Arc2d> topArcList = oi.topTrimmedArc.Split(topSplits);
          List<Arc2d> botArcList = oi.bottomTrimmedArc.Split(botSplits);

          if (topArcList.Count != botArcList.Count)
          {
            throw new PartToComplexException("Could not match arc splits");
          }

          for (int ai = 0, als = topArcList.Count - 1; ai <= als; ai++)
          {
            OffsetInfo newOi = new OffsetInfo(oi);
            Arc2d newTop = topArcList[ai];
            Arc2d newBot = botArcList[ai];

            newOi.topTrimmedArc = newTop;
            newOi.bottomTrimmedArc = newBot;
            newOi.StartVector = new Vector3d(newBot.Start.x - newTop.Start.x, newBot.Start.y - newTop.Start.y, -thickness);
            newOi.EndVector = new Vector3d(newBot.End.x - newTop.End.x, newBot.End.y - newTop.End.y, -thickness);
            if (ai == 0)
            {
              newOi.StartMode = oi.StartMode;
            }
            else
            {
              newOi.StartMode = CornerMode.Interpolate;
            }
            if (ai == als)
            {
              newOi.EndMode = oi.EndMode;
            }
            else
            {
              newOi.EndMode = CornerMode.Interpolate;
            }
            resultOIs.Add(newOi);
          }
        }
      }

      return resultOIs;
    }

    /// <summary>
    /// Splits each segment that starts or ends at an outer loop corner so that its top and bottom
    /// pieces line up with the other surface's end point. Each point is projected onto the other
    /// arc's infinite carrier, so the parameter can fall outside 0..1. A parameter outside that
    /// range creates a new extension piece, tagged 1, beyond the trimmed arc. A parameter inside it
    /// splits the arc at that point. A segment can therefore yield up to three OffsetInfos.
    /// </summary>
    static List<OffsetInfo> ExtendForLoops(List<OffsetInfo> offsetInfos, double thickness)
    {
      List<OffsetInfo> resultOIs = new List<OffsetInfo>();

      for (int i = 0; i < offsetInfos.Count; i++)
      {
        OffsetInfo oi = offsetInfos[i];

        List<Arc2d> topArcList = new List<Arc2d>();
        List<Arc2d> botArcList = new List<Arc2d>();

        Arc2d top = new Arc2d(oi.topTrimmedArc);
        Arc2d bot = new Arc2d(oi.bottomTrimmedArc);
        Arc2d contourTop = new Arc2d(oi.contourArc);
        Arc2d contourBot = new Arc2d(oi.contourArc);

        // These replace the copies taken from contourArc. They are frozen copies of the trimmed
        // top and bottom arcs, so the projections still use the original end points while top and
        // bot are being shortened.
        contourTop = new Arc2d(top);
        contourBot = new Arc2d(bot);

        switch (oi.StartMode)
        {
          case CornerMode.OuterLoopBotBevel:
          case CornerMode.OuterLoopTopBevel:
          case CornerMode.OuterLoopStraightBevel:
            {
              // topParam is where the bottom start projects onto the top carrier, and botParam is
              // where the top start projects onto the bottom carrier. For example, if top runs
              // along x from 0 to 10 and the bottom starts at x=-2, then topParam is -0.2. An
              // extension piece from x=-2 to x=0 is then put in front of top.
              double topParam = top.Param(top.ClosestPointInfinite(contourBot.Start));
              double botParam = bot.Param(bot.ClosestPointInfinite(contourTop.Start));
              Arc2d topArc = new Arc2d(top);
              Arc2d topNew = new Arc2d(top);

              // With param <= 0 the prepended piece runs from the projected point back to the old
              // start, and top stays whole. Otherwise topArc becomes the part before param and top
              // becomes the remainder.
              if (topParam <= 0)
              {
                topArc.SetStart(top.Eval(topParam));
                topArc.SetEnd(top.Start);
                topArc.Tag = 1;
              }
              else
              {
                topArc.SetEnd(top.Eval(topParam));
                topNew.SetStart(top.Eval(topParam));
              }

              topArcList.Add(topArc);
              top = topNew;

              topArc = new Arc2d(bot);
              topNew = new Arc2d(bot);
              if (botParam <= 0)
              {
                topArc.SetStart(bot.Eval(botParam));
                topArc.SetEnd(bot.Start);
                topArc.Tag = 1;
              }
              else
              {
                topArc.SetEnd(bot.Eval(botParam));
                topNew.SetStart(bot.Eval(botParam));
              }

              botArcList.Add(topArc);
              bot = topNew;
            }
            break;
          default:
            break;
        }

        // Mirror of the start case. With param >= 1 the piece pushed here is the whole remaining
        // arc, and the tagged piece from the old end out to the projected point becomes the new
        // last piece. Otherwise the arc is split at param.
        switch (oi.EndMode)
        {
          case CornerMode.OuterLoopBotBevel:
          case CornerMode.OuterLoopTopBevel:
          case CornerMode.OuterLoopStraightBevel:
            {
              double topParam = top.Param(top.ClosestPointInfinite(contourBot.End));
              double botParam = bot.Param(bot.ClosestPointInfinite(contourTop.End));
              Arc2d botArc = new Arc2d(top);
              Arc2d botNew = new Arc2d(top);

              if (topParam >= 1)
              {
                botNew.SetEnd(top.Eval(topParam));
                botNew.SetStart(top.End);
                botNew.Tag = 1;
              }
              else
              {
                botArc.SetEnd(top.Eval(topParam));
                botNew.SetStart(top.Eval(topParam));
              }

              topArcList.Add(botArc);
              top = botNew;

               botArc = new Arc2d(bot);
              botNew = new Arc2d(bot);
              if (botParam >= 1)
              {
                botNew.SetEnd(bot.Eval(botParam));
                botNew.SetStart(bot.End);
                botNew.Tag = 1;
              }
              else
              {
                botArc.SetEnd(bot.Eval(botParam));
                botNew.SetStart(bot.Eval(botParam));
              }

              botArcList.Add(botArc);
              bot = botNew;
            }
            break;
          default:
            break;
        }

        // The last piece is either the remaining middle part or the tagged end extension.
        topArcList.Add(top);
        botArcList.Add(bot);

        // Each case above pushes exactly one piece onto both lists, so the counts match. This
        // check guards that pairing.
        if (topArcList.Count != botArcList.Count)
        {
          throw new PartToComplexException("Could not match arc splits");
        }

        // Only the first piece keeps the original StartMode and only the last keeps EndMode, so
        // the corner flags stay at the outer ends and the interior joins interpolate. The vectors
        // are rebuilt from each piece's own end points.
        for (int ai = 0, als = topArcList.Count - 1; ai <= als; ai++)
        {
          OffsetInfo newOi = new OffsetInfo(oi);
          Arc2d newTop = topArcList[ai];
          Arc2d newBot = botArcList[ai];

          newOi.topTrimmedArc = newTop;
          newOi.bottomTrimmedArc = newBot;
          newOi.StartVector = new Vector3d(newBot.Start.x - newTop.Start.x, newBot.Start.y - newTop.Start.y, -thickness);
          newOi.EndVector = new Vector3d(newBot.End.x - newTop.End.x, newBot.End.y - newTop.End.y, -thickness);
          if (ai == 0)
          {
            newOi.StartMode = oi.StartMode;
          }
          else
          {
            newOi.StartMode = CornerMode.Interpolate;
          }
          if (ai == als)
          {
            newOi.EndMode = oi.EndMode;
          }
          else
          {
            newOi.EndMode = CornerMode.Interpolate;
          }

          // Pieces tagged 1 above are marked here. InsertOuterLoops later collapses them, because
          // the loop path includes them.
          if (newTop.Tag != null)
          {
            newOi.IsExtensionSegment = true;
          }

          resultOIs.Add(newOi);
        }
      }

      return resultOIs;
    }

    /// <summary>
    /// When speedByThickness is false, each tool vector is scaled so that it spans only the chamfer
    /// height on its bevel side. For example, ToolDir.z of -10 with HeightTop 4 gives frac 0.4, so
    /// z becomes -4. A straight bevel instead loses both chamfer heights from its length.
    /// Afterwards, the tag vectors of each loop are resized so they blend in length between the two
    /// points the loop joins.
    /// </summary>
    private static void ChompToolVectorsForSpeedByEdge(PartPoly res, bool speedByThickness)
    {
      if (!speedByThickness)
      {
        //Chomp down tool vectors, so that the tool length themselves reflect the last pass
        foreach (PartPoint v in res)
        {
          if (v.ToolDir != null)
          {
            // The z test keeps the division away from zero on nearly horizontal vectors.
            if (v.BevelEnum == BevelEnum.Top && Math.Abs(v.ToolDir.z) > 0.000001)
            {
              double plateheight = -v.Chamfer.HeightTop;
              double frac = plateheight / v.ToolDir.z;
              v.ToolDir *= frac;
            }
            else if (v.BevelEnum == BevelEnum.Bottom && Math.Abs(v.ToolDir.z) > 0.000001)
            {
              double plateheight = -v.Chamfer.HeightBottom;
              double frac = plateheight / v.ToolDir.z;
              v.ToolDir *= frac;
            }
            else if (v.BevelEnum == BevelEnum.Straight)
            {
              v.ToolDir.Length -= (v.Chamfer.HeightTop + v.Chamfer.HeightBottom);
            }
          }
        }
      }

      //Interpolate tool vector length to adjacent point
      for (int i = 1; i < res.NodeCount; i++)
      {
        // A loop stored on point i-1 leads towards point i, so the loop starts at 1. Each loop
        // node's parameter along the loop is the blend factor between the two lengths. Loop node
        // tags must hold Vector3d values.
        if (res[i - 1].loopPoly != null)
        {
          double l0 = res[i - 1].ToolDir.Length;
          double l1 = res[i].ToolDir.Length;
          Poly2d poly = res[i - 1].loopPoly;
          for (int j = 0; j < poly.NodeCount; j++)
          {
            Vector3d oldvec = poly[j].Tag as Vector3d;
            double param = poly.Param(poly[j]);
            oldvec.Length = Calc.Interpolate(l0, l1, param);
            poly[j].Tag = oldvec;
          }
        }
      }
    }

    static void DoAddDebugGraphics(bool reversed, List<OffsetInfo> offsetInfos)
    {
      for (int i = 0; i < offsetInfos.Count; i++)
      {
        OffsetInfo oi = offsetInfos[i];
        CadAPI.AddArc(oi.topTrimmedArc, DALVEREX.DORROTRA.CadColor.Yellow);
        CadAPI.AddArc(oi.bottomTrimmedArc,DALVEREX.DORROTRA.CadColor.Green);
        Point3d p3d = new Point3d(oi.topTrimmedArc.Start.x, oi.topTrimmedArc.Y1, 0);
        AddDebugVector(p3d, p3d + oi.StartVector, DALVEREX.DORROTRA.CadColor.Foreground);

        if (oi.EndMode == CornerMode.OuterLoopTopBevel || oi.EndMode == CornerMode.OuterLoopBotBevel)
        {
          OffsetInfo oi2 = offsetInfos[i + 1];
          Poly2d loop = CalcOuterLoop(oi, oi2, reversed,oi.EndVector);
          if (loop == null)
          {
            throw new PartToComplexException("Detected a complex part corner loop");
          }
          CadAPI.AddPoly(loop, oi.EndMode == CornerMode.OuterLoopTopBevel ? DALVEREX.DORROTRA.CadColor.Cyan : DALVEREX.DORROTRA.CadColor.Blue);
          foreach (PolyPoint2d pnt in loop.Points)
          {
            Vector3d v = pnt.Tag as Vector3d;
            Vector2d v2 = new Vector2d(v.x, v.y);
            CadAPI.AddLine(new Line2d(pnt, pnt + v2), DALVEREX.DORROTRA.CadColor.Magenta);
          }
        }
      }
    }

    /// <summary>
    /// For each junction where segment i ends at an outer corner, builds the loop path and stores
    /// it on the next segment's pointData. The point emitted at that segment's start then carries
    /// the loop. The loop radius is the point's loopInfo when that is 0 or more, and otherwise
    /// minradius. The machine's tool diameter sets the length of the straight lead lines.
    /// </summary>
    static void InsertOuterLoops(List<OffsetInfo> offsetInfos, bool reversed, double thickness, double minradius)
    {
      Material2 mat;
      Machine2 mac;
      CamAPI.GetMatMacOrDefault(out mat, out mac);


      // Stops one short of the end, because each loop needs the segment that follows the corner.
      for (int i = 0; i < offsetInfos.Count - 1; i++)
      {
        if (ModeIsOuterCorner(offsetInfos[i].EndMode))
        {
          OffsetInfo oi1 = offsetInfos[i];
          OffsetInfo oi2 = offsetInfos[i + 1];
          double matloopradius = minradius;
          if (oi2.pointData.loopInfo >= 0)
            matloopradius = oi2.pointData.loopInfo;
          Poly2d loop = CalcOuterLoop2(oi1, oi2, reversed, oi2.EndVector,matloopradius,mac.ToolDiameter);
          if (loop == null)
          {
            throw new PartToComplexException("Detected a complex part corner loop");
          }
          oi2.pointData.loopPoly = loop;
          // The loop already contains the extension pieces, so they are collapsed to zero length
          // here. GenerateNewPartPoly keeps oi2's point because its pointData now has a loop. It
          // drops oi1's zero-length piece unless that piece carries a loop of its own.
          if (oi2.IsExtensionSegment)
          {
            oi2.topTrimmedArc.SetStart(oi2.topTrimmedArc.End);
          }
          if (oi1.IsExtensionSegment)
          {
            oi1.topTrimmedArc.SetEnd(oi1.topTrimmedArc.Start);
          }
        }
      }
    }

    static bool ModeIsTopBevel(CornerMode m)
    {
      return m == CornerMode.OuterLoopTopBevel || m == CornerMode.InnerLoopTopBevel;
    }

    /// <summary>
    /// True for any of the three outer-loop modes, whatever the bevel side.
    /// </summary>
    static bool ModeIsOuterCorner(CornerMode m)
    {
      return m == CornerMode.OuterLoopBotBevel || m == CornerMode.OuterLoopTopBevel || m == CornerMode.OuterLoopStraightBevel;
    }

    /// <summary>
    /// Builds the output poly in two passes. The first pass inserts straight connectors between
    /// joined pieces whose vectors differ. The second pass emits one point at the start of each top
    /// arc, then one closing point at the end of the last top arc. Each point keeps the arc's
    /// bulge, has point data copied from the record, and gets a ToolDir.
    /// </summary>
    static PartPoly GenerateNewPartPoly(List<OffsetInfo> offsetInfos, double thickness, double maxTilt)
    {
      PartPoly res = new PartPoly();

      //Check else if Interpolated end on segment has different direction than next point, add break point.
      List<OffsetInfo> offsetInfosFixed = new List<OffsetInfo>();
      // oi0 is appended on every iteration, and the last record is appended after the loop. With a
      // single record the loop is skipped. The list must not be empty, or the index after the loop
      // throws.
      for (int i = 1; i < offsetInfos.Count; i++)
      {
        OffsetInfo oi0 = offsetInfos[i - 1];
        OffsetInfo oi1 = offsetInfos[i];
        offsetInfosFixed.Add(oi0);
        if ((oi0.EndMode == CornerMode.Interpolate && oi1.StartMode == CornerMode.Interpolate && oi0.EndVector != oi1.StartVector))
        {
          OffsetInfo oi = new OffsetInfo(oi0);
          oi.StartVector = oi0.EndVector;
          // The connector is a straight top arc from the end of the previous piece to the start of
          // the next one, and it starts with the previous EndVector. Its bottom arc and EndVector
          // are still copies of oi0.
          oi.topTrimmedArc = new Arc2d(oi0.topTrimmedArc.End, oi1.topTrimmedArc.Start, 0);
          oi.StartMode = oi.EndMode = CornerMode.Interpolate;
          offsetInfosFixed.Add(oi);
        }
      }

      offsetInfosFixed.Add(offsetInfos[offsetInfos.Count - 1]);

      foreach (OffsetInfo oi in offsetInfosFixed)
      {
        {
          bool hasTopBevel = ModeIsTopBevel(oi.StartMode) || ModeIsTopBevel(oi.EndMode);
          bool hasOuterCorner = ModeIsOuterCorner(oi.StartMode) || ModeIsOuterCorner(oi.EndMode);
          if (hasOuterCorner || !ArcNeedVectorization(oi.topTrimmedArc, oi.StartVector, oi.EndVector))
          {
            // Zero-length top arcs (1e-6 or shorter) produce no point unless they carry a loop,
            // because the loop has to stay attached to an emitted point.
            if (oi.pointData.loopPoly != null || oi.topTrimmedArc.Length > 1e-6)
            {
              PartPoint newpnt = new PartPoint(oi.topTrimmedArc.X1, oi.topTrimmedArc.Y1, oi.topTrimmedArc.Bulge);

              res.AddRaw(newpnt);
              PrepCut.CopyPointData(oi.topTrimmedArc, newpnt, oi.pointData);
              // Outer-corner and interpolated ends use the start vector. Any other end mode takes
              // the end vector.
              if (ModeIsOuterCorner(oi.EndMode) || oi.EndMode == CornerMode.Interpolate)
              {
                newpnt.ToolDir = new Vector3d(oi.StartVector);
              }
              else
              {
                newpnt.ToolDir = new Vector3d(oi.EndVector);
              }
            }
          }
          else
          {
            // keepTopPos is true exactly when hasTopBevel and hasOuterCorner have the same value.
            bool keepTopPos = (hasTopBevel && hasOuterCorner) || (!hasTopBevel && !hasOuterCorner) ? true : false;

            List<Tuple<Point3d, Point3d>> divVectors = DivideToolVectors(oi, thickness, maxTilt, keepTopPos);

            //add points with tool vector



            foreach (Tuple<Point3d, Point3d> tune in divVectors)
            {
              Point3d p3d = tune.Item1;
              PartPoint newpnt = new PartPoint(p3d.x, p3d.y, 0);
              res.AddRaw(newpnt);
              PrepCut.CopyPointData(oi.topTrimmedArc, newpnt, oi.pointData);
              // The tool direction is the sample's bottom point minus its top point.
              newpnt.ToolDir = tune.Item2 - tune.Item1;
            }
          }
        }
      }

      //Add final end point
      OffsetInfo oiFinal = offsetInfos[offsetInfos.Count - 1];
      // Closes the open path at the end of the final top arc. The final record in offsetInfos is
      // the same one appended last to offsetInfosFixed.
      PartPoint npointfinal = new PartPoint(oiFinal.topTrimmedArc.X2, oiFinal.topTrimmedArc.Y2, oiFinal.topTrimmedArc.Bulge);
      res.AddRaw(npointfinal);
      PrepCut.CopyPointData(oiFinal.topTrimmedArc, npointfinal, oiFinal.pointData);
      npointfinal.ToolDir = new Vector3d(oiFinal.EndVector);

      return res;
    }

    static bool ArcNeedVectorization(Arc2d arc, Vector3d startvec, Vector3d endvec)
    {
      return false;
    }

    /// <summary>
    /// Tool vectors run from the top end points to the bottom end points and drop by the plate
    /// thickness. For example, a top end at (0,0) and a bottom end at (1,0) with thickness 10 give
    /// (1,0,-10), a tilt of about 5.7 degrees.
    /// </summary>
    static void ComputeToolVectors(List<OffsetInfo> offsetInfos, double thickness)
    {
      foreach (OffsetInfo oi in offsetInfos)
      {
        Arc2d top = oi.topTrimmedArc;
        Arc2d bot = oi.bottomTrimmedArc;

        Vector3d vstart = new Vector3d(bot.X1 - top.X1, bot.Y1 - top.Y1, -thickness);
        Vector3d vend = new Vector3d(bot.X2 - top.X2, bot.Y2 - top.Y2, -thickness);
        oi.StartVector = vstart;
        oi.EndVector = vend;
      }
    }

    static void AddDebugVector(Point3d top, Point3d bot, int color)
    {
    }

    /// <summary>
    /// For each junction, compares the signed turn from segment i's end tangent to the next start
    /// tangent, negated when reversed. It also measures the tilt of segment i's end tool vector
    /// from -Z. A corner gets loop modes when the tilt reaches maxTilt and the turn passes its
    /// threshold. Each side's mode follows its own BevelEnum, and a bevel of None leaves that side
    /// at Interpolate.
    /// </summary>
    static void DetectLoopCorners(List<OffsetInfo> offsetInfos, double maxTilt, double thickness, bool reversed, bool forceloops, bool off, double minturnangle)
    {
      Vector3d zaxis = -Vector3d.ZAxis;
      double rev = reversed ? -1 : 1;

      for (int i = 0; i < offsetInfos.Count - 1; i++)
      {
        OffsetInfo oi0 = offsetInfos[i];
        OffsetInfo oi1 = offsetInfos[i + 1];
        // With off set, only points with loopInfo of 0 or more are considered. A loopInfo of -1
        // always disables the corner.
        if (off && oi1.pointData.loopInfo < 0)
          continue;
        if (oi1.pointData.loopInfo == -1)
          continue;
        Vector2d end0 = Vector2d.CreateFromAngle(offsetInfos[i].topTrimmedArc.EndTangent);
        Vector2d start1 = Vector2d.CreateFromAngle(offsetInfos[i + 1].topTrimmedArc.StartTangent);
        double turnJunctionAngle = end0.DifferentialAngle(start1) * rev;

        Point2d ep0 = offsetInfos[i].topTrimmedArc.End;
        Point2d ep1 = offsetInfos[i].bottomTrimmedArc.End;
        // The tool vectors are not computed yet at this stage, so the end vector is rebuilt here
        // from the trimmed arc end points.
        Vector3d v = new Vector3d(ep1.X - ep0.x, ep1.Y - ep0.Y, -thickness);
        double angle = zaxis.Angle(v);

        // The threshold is the larger of minturnangle and 0.1 degrees, which is about 0.001745
        // rad. A negative turn, a bend to the other side, never qualifies.
        bool turntoolok = (turnJunctionAngle > Math.Max(minturnangle, 0.1 * (Math.PI / 180)));
        if (forceloops || oi1.pointData.loopInfo >= 0)
        {
          // A forced loop ignores minturnangle and needs only the 0.1 degree turn.
          turntoolok = turnJunctionAngle > (0.1 * (Math.PI / 180));
        }
        if (turntoolok)
        {
          if (forceloops || oi1.pointData.loopInfo >= 0)
          {
            // Setting angle above maxTilt makes the tilt test below pass, so forced loops do not
            // depend on tilt.
            angle = maxTilt + 0.1; //force detection below
          }
        }

        if (off && oi1.pointData.loopInfo < 0)
          angle = -1;

        if (angle >= maxTilt)
        {
          if (turntoolok)
          {
            switch (offsetInfos[i].pointData.BevelEnum)
            {
              case BevelEnum.Top:
                offsetInfos[i].EndMode = CornerMode.OuterLoopTopBevel;
                break;
              case BevelEnum.Bottom:
                offsetInfos[i].EndMode = CornerMode.OuterLoopBotBevel;
                break;
              case BevelEnum.Straight:
                offsetInfos[i].EndMode = CornerMode.OuterLoopStraightBevel;
                break;
              default:
                break;
            }
            switch (offsetInfos[i + 1].pointData.BevelEnum)
            {
              case BevelEnum.Top:
                offsetInfos[i + 1].StartMode = CornerMode.OuterLoopTopBevel;
                break;
              case BevelEnum.Bottom:
                offsetInfos[i + 1].StartMode = CornerMode.OuterLoopBotBevel;
                break;
              case BevelEnum.Straight:
                offsetInfos[i + 1].StartMode = CornerMode.OuterLoopStraightBevel;
                break;
              default:
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns (top, bottom) 3D point pairs, the top at z=0 and the bottom at -thickness. The first
    /// pair is at the arc start, followed by the interior samples in parameter order. No pair is
    /// added at t=1.
    /// </summary>
    static List<Tuple<Point3d, Point3d>> DivideToolVectors(OffsetInfo oi, double thickness, double maxTilt, bool keepTopPosOnTruncate)
    {
      List<Tuple<Point3d, Point3d>> divVectors = new List<Tuple<Point3d, Point3d>>();

      Point3d ptop;
      Point3d pbot;

      ptop = new Point3d(oi.topTrimmedArc.Start.x, oi.topTrimmedArc.Start.y, 0);
      pbot = new Point3d(oi.bottomTrimmedArc.Start.x, oi.bottomTrimmedArc.Start.y, -thickness);
      LimitTiltAngle(ref ptop, ref pbot, keepTopPosOnTruncate, maxTilt);
      divVectors.Add(new Tuple<Point3d, Point3d>(ptop, pbot));

      RecursiveDivideToolVectors(oi.topTrimmedArc, oi.bottomTrimmedArc,
        oi.StartVector, oi.EndVector, 0, 1, thickness, maxTilt, keepTopPosOnTruncate,
        divVectors);
      return divVectors;
    }

    /// <summary>
    /// Bisects [t0,t1] and recurses only when the midpoint vector is more than flattenMaxDeltaAngle
    /// from startVec, or the midpoint deviates from the chord by more than flattenMaxDeviation. It
    /// visits the left half, adds the midpoint, then visits the right half, which keeps the output
    /// sorted. A straight top arc with constant vectors adds nothing.
    /// </summary>
    static void RecursiveDivideToolVectors(Arc2d top, Arc2d bot,
      Vector3d startVec, Vector3d endVec,
      double t0, double t1, double thickness, double maxTilt, bool keepTopPosOnTruncate,
      List<Tuple<Point3d, Point3d>> output)
    {
      double tmid = t0 + (t1 - t0) * 0.5;
      Point2d midtop = top.Eval(tmid);
      Point2d midbot = bot.Eval(tmid);
      Vector3d midvec = new Vector3d(midbot.X - midtop.X, midbot.Y - midtop.Y, -thickness);
      if (midvec.Angle(startVec) > flattenMaxDeltaAngle || new Line2d(top.Eval(t0), top.Eval(t1)).Distance(midtop) > flattenMaxDeviation)
      {
        RecursiveDivideToolVectors(top, bot, startVec, midvec, t0, tmid, thickness, maxTilt, keepTopPosOnTruncate, output);
        Point3d pOut1 = new Point3d(midtop.x, midtop.y, 0);
        Point3d pOut2 = new Point3d(midbot.x, midbot.y, -thickness);
        LimitTiltAngle(ref pOut1, ref pOut2, keepTopPosOnTruncate, maxTilt);
        output.Add(new Tuple<Point3d, Point3d>(pOut1, pOut2));
        RecursiveDivideToolVectors(top, bot, midvec, endVec, tmid, t1, thickness, maxTilt, keepTopPosOnTruncate, output);
      }
    }

    static void LimitTiltAngle(ref Point3d top, ref Point3d bot, bool keepTopPosition, double maxTilt)
    {
    }


    /// <summary>
    /// Joins two consecutive arcs at one shared point. If they already touch within 1e-6, next's
    /// start is snapped to prev's end. Otherwise both full carriers are intersected, and the hit
    /// closest to prev's end becomes the new end and start. Returns false when the carriers do not
    /// meet, for example parallel lines, and leaves both arcs unchanged.
    /// </summary>
    public static bool Fillet0(ref Arc2d prev, ref Arc2d next)
    {
      if (prev.End.Distance(next.Start) < 0.000001)
      {
        next.Start = new Point2d(prev.End);
        return true;
      }
      List<Point2d> p2d = Intersect2d.ArcArcInfiniteInfinite(prev, next);
      Point2d ip = null;
      if (p2d.Count == 0)
      {
        return false;
      }
      if (p2d.Count == 1)
      {
        ip = p2d[0];
      }
      else
        if (p2d.Count >= 2)
      {
        ip = prev.End.ClosestPoint(p2d);
      }
      prev.SetEnd(ip);
      next.SetStart(ip);
      return true;
    }

    /// <summary>
    /// Starts from fresh copies of the untrimmed offsets and joins each neighbouring pair with
    /// Fillet0. When the top or bottom pair cannot meet, the side of the previous end tangent on
    /// which the next start lies decides what happens. On the right side, the previous arc is
    /// extended and the next arc is cut short. On the other side, the previous arc is cut short and
    /// the next arc is extended backwards. Both the extension and the cut use the offset distance,
    /// which is the tool radius.
    /// </summary>
    static void ComputeTrimmedArcs(List<OffsetInfo> offsetInfos, double offset)
    {
      foreach (OffsetInfo oi in offsetInfos)
      {
        oi.bottomTrimmedArc = new Arc2d(oi.bottomUnTrimmedArc);
        oi.topTrimmedArc = new Arc2d(oi.topUnTrimmedArc);
      }

      for (int i = 0; i < offsetInfos.Count - 1; i++)
      {
        bool topCross = Fillet0(ref offsetInfos[i].topTrimmedArc, ref offsetInfos[i + 1].topTrimmedArc);
        bool botCross = Fillet0(ref offsetInfos[i].bottomTrimmedArc, ref offsetInfos[i + 1].bottomTrimmedArc);
        if (!topCross || !botCross)
        {
          Arc2d topPrev = offsetInfos[i].topTrimmedArc;
          Arc2d topNext = offsetInfos[i + 1].topTrimmedArc;
          Arc2d botPrev = offsetInfos[i].bottomTrimmedArc;
          Arc2d botNext = offsetInfos[i + 1].bottomTrimmedArc;

          // The side is measured against a unit-length line along the previous arc's end tangent,
          // with a tolerance of 0.0001.
          Side side1 = topNext.Start.Side(topPrev.End, topPrev.End.Polar(topPrev.EndTangent, 1), 0.0001);
          Side side2 = botNext.Start.Side(botPrev.End, botPrev.End.Polar(botPrev.EndTangent, 1), 0.0001);
          Side sideToUse = SelectSide(side1, side2, topPrev.End, topNext.Start, botPrev.End, botNext.Start);

          if (sideToUse == Side.Right)
          {// expand previous
            offsetInfos[i].topTrimmedArc = ExtendArcSlightly(topPrev, offset, false);
            offsetInfos[i].bottomTrimmedArc = ExtendArcSlightly(botPrev, offset, false);

            // The cut is taken as a fraction of the length. For example, an offset of 2 on a next
            // arc of length 50 gives p0 = 0.04, so the new start lies 4% of the way along.
            double p0 = offset / topNext.Length;
            offsetInfos[i + 1].topTrimmedArc.SetStart(topNext.Eval(p0));

            p0 = offset / botNext.Length;
            offsetInfos[i + 1].bottomTrimmedArc.SetStart(botNext.Eval(p0));

          }
          else
          {
            double p0 = offset / topPrev.Length;
            offsetInfos[i].topTrimmedArc.SetEnd(topPrev.Eval(1 - p0));

            p0 = offset / botPrev.Length;
            offsetInfos[i].bottomTrimmedArc.SetEnd(botPrev.Eval(1 - p0));

            offsetInfos[i + 1].topTrimmedArc = ExtendArcSlightlyBackwards(topNext, offset, false);
            offsetInfos[i + 1].bottomTrimmedArc = ExtendArcSlightlyBackwards(botNext, offset, false);

          }
        }
      }
    }

    /// <summary>
    /// When the top and bottom tests disagree, the pair whose ends are farther apart decides. For
    /// example, a top gap of 3 against a bottom gap of 1 selects s1.
    /// </summary>
    static Side SelectSide(Side s1, Side s2, Point2d end1, Point2d start1, Point2d end2, Point2d start2)
    {
      if (s1 == s2)
        return s1;

      if (end1.Distance(start1) > end2.Distance(start2))
        return s1;
      else
        return s2;

    }

    /// <summary>
    /// Returns the (top, bottom) offset distances from the contour. The tool radius is first
    /// widened to r/cos(angle) on a bevelled side. For a top bevel, with r=1, 45 degrees, HeightTop
    /// 2 and thickness 10, r' is 1.414, so upper is -0.586 and lower is 9.414. Straight and None
    /// use the plain radius for both, and any other bevel side throws.
    /// </summary>
    internal static Tuple<double,double> CalcBevelOffsetDist(BevelEnum bevside, double toolradius, double thickness, ChamferInfo ci)
    {
      double upper;
      double lower;
      if (bevside == BevelEnum.Top)
      {
        toolradius = toolradius / Math.Cos(ci.AngleTop);
        upper = -( ci.HeightTop * Math.Tan(ci.AngleTop)) + toolradius;
        lower = upper + thickness * Math.Tan(ci.AngleTop);
      }
      else
        if (bevside == BevelEnum.Bottom)
      {
        toolradius = toolradius / Math.Cos(ci.AngleBottom);
        upper = (Math.Tan(ci.AngleBottom) * (thickness - ci.HeightBottom)) + toolradius;
        lower = upper - (thickness * Math.Tan(ci.AngleBottom));
      }
      else
      {
        if (bevside == BevelEnum.Straight || bevside == BevelEnum.None)
        {
          upper = toolradius;
          lower = toolradius;
        }
        else
        {
          throw new System.Exception("uyvuyvuyvc");
        }
      }
      return new Tuple<double, double>(upper, lower);
    }

    /// <summary>
    /// When Offset2 reports wasoutside, chi is replaced by a copy with both angles negated. Because
    /// Compute passes pointData.Chamfer by ref, each such call flips the angles stored on the
    /// record.
    /// </summary>
    static Arc2d OffsetArc(Arc2d arc, double dist, ref ChamferInfo chi)
    {
      bool wasoutside;
      arc = arc.Offset2(dist, out wasoutside);
      if (wasoutside)
      {
        chi = new ChamferInfo(chi);
        chi.AngleTop = -chi.AngleTop;
        chi.AngleBottom = -chi.AngleBottom;
      }
      return arc;
    }

    /// <summary>
    /// Skips segments shorter than 1e-6, so the list indices no longer match ply segments. ofdists
    /// is indexed by seg, so it still pairs correctly. A reversed contour multiplies every distance
    /// by -1, which puts the offsets on the other side.
    /// </summary>
    static List<OffsetInfo> ComputeOffsetInfos(PartPoly ply, bool reversed, List<Tuple<double, double>> ofdists)
    {
      List<OffsetInfo> offsetInfos = new List<OffsetInfo>();
      double rev = reversed ? -1 : 1;


      for (int seg=0;seg<ofdists.Count;seg++)
      {
        Arc2d arc = ply.Arc(seg);
        if (arc.Length < 0.000001)
          continue;
        OffsetInfo oi = new OffsetInfo();
        oi.pointData = new PartPoint(ply[seg]);

        oi.topUnTrimmedArc = OffsetArc(arc, ofdists[seg].Item1 * rev, ref oi.pointData.Chamfer);
        oi.bottomUnTrimmedArc = OffsetArc(arc, ofdists[seg].Item2 * rev , ref oi.pointData.Chamfer);
        oi.contourArc = new Arc2d(arc);
        offsetInfos.Add(oi);
      }
      return offsetInfos;
    }

    /// <summary>
    /// Limits the tilt of vin from -Z to maxAngle while keeping its z. sec is the target z of the
    /// unit vector, and k scales the horizontal part down to sin(maxAngle). k &gt;= 1 means the
    /// vector is already within the limit. For example, (1,0,-1) with a limit of 30 degrees gives
    /// (0.577,0,-1).
    /// </summary>
    public static Vector3d LimitVectorZAngle(Vector3d vin, double maxAngle)
    {
      Vector3d vout = new Vector3d(vin);
      vout.Normalize();

      double sec = -Math.Cos(maxAngle);
      double k = Math.Sqrt(Math.Abs(1 - sec * sec) / (vout.x * vout.x + vout.y * vout.y));
      if (k >= 1)
        return vin;

      Vector3d vn = new Vector3d(vout.x * k, vout.y * k, sec);
      vn *= vin.z / vn.z;
      return vn;
    }

    /// <summary>
    /// Builds the top-surface path that goes around an outer corner from the end of arc1 to the
    /// start of arc2. A radius of zero or less gives just the two arcs extended to overshoot each
    /// other. Otherwise the path is a lead line out along arc1's end tangent, two arcs of radius
    /// minradius, and a lead line back into arc2's start. It is then flattened and every node is
    /// tagged with a blended tool vector.
    /// </summary>
    static Poly2d CalcOuterLoop2(OffsetInfo oi1, OffsetInfo oi2, bool reversed, Vector3d cornervector, double minradius, double extend)
    {
      Arc2d topTrimmedArc1 = new Arc2d(oi1.topTrimmedArc);
      Arc2d topTrimmedArc2 = new Arc2d(oi2.topTrimmedArc);

      topTrimmedArc1.Tag = oi1.EndVector;
      topTrimmedArc2.Tag = oi2.StartVector;

      double contourLine1StartAngle = topTrimmedArc1.EndTangent;
      double contourLine2EndAngle = topTrimmedArc2.StartTangent;
     
      // A zero-length trimmed arc has no usable tangent, so the untrimmed arc's tangent is used
      // instead.
      if (topTrimmedArc1.Length <= 1e-6)
        contourLine1StartAngle = oi1.topUnTrimmedArc.EndTangent;
      if (topTrimmedArc2.Length <= 1e-6)
        contourLine2EndAngle = oi2.topUnTrimmedArc.StartTangent;

      if (minradius <= 0)
      {
        // Without a radius, each arc is extended by 1.0 past the corner, or replaced by a straight
        // stub of length extend when it has zero length. For a segment that is not an extension
        // piece, only the overshoot stub is kept. An extension piece keeps its whole length.
        if (topTrimmedArc1.Length <= 1e-6)
          topTrimmedArc1 = new Arc2d(topTrimmedArc1.End, topTrimmedArc1.End.Polar(contourLine1StartAngle, extend), 0);
        else
          topTrimmedArc1 = ExtendArcSlightly(topTrimmedArc1, 1.0, !oi1.IsExtensionSegment);
        if (topTrimmedArc2.Length <= 1e-6)
          topTrimmedArc2 = new Arc2d(topTrimmedArc2.Start.Polar(contourLine2EndAngle, -extend), topTrimmedArc2.Start, 0);
        else
          topTrimmedArc2 = ExtendArcSlightlyBackwards(topTrimmedArc2, 1.0, !oi2.IsExtensionSegment);
        topTrimmedArc1.Tag = oi1.EndVector;
        topTrimmedArc2.Tag = oi2.StartVector;
        Poly2d p = new Poly2d();

        p.Add(topTrimmedArc1);
        p.Add(topTrimmedArc2);
        p[p.NodeCount - 1].Tag = oi2.StartVector;
        p[p.NodeCount - 2].Tag = oi2.StartVector;
        return p;

      }

      Line2d contourLine1 = new Line2d(topTrimmedArc1.End, topTrimmedArc1.End.Polar(contourLine1StartAngle, extend));
      Line2d contourLine2 = new Line2d(topTrimmedArc2.Start, topTrimmedArc2.Start.Polar(contourLine2EndAngle, -extend));

      contourLine2.Reverse();

      Arc2d topArc, botArc;

      Poly2d topToBottom = new Poly2d();
      topToBottom.Add(contourLine1);

      Poly2d newPoly;

      double revRad = reversed ? -1 : 1;


      // p3 and p4 are the far ends of the lead lines moved sideways by minradius, on the side set
      // by reversed. p5 and p6 are moved from the p3-p4 line, and the two arcs run through these
      // points to join the leads.
      Point2d p3 = contourLine1.End.Polar(contourLine1.Angle - (Math.PI / 2) * revRad, minradius);
      Point2d p4 = contourLine2.Start.Polar(contourLine2.Angle - (Math.PI / 2) * revRad, minradius);

      Line2d l34 = new Line2d(p3, p4);

      Point2d p5 = p3.Polar(l34.Angle + (Math.PI / 2) * revRad, minradius);
      Point2d p6 = p4.Polar(l34.Angle + (Math.PI / 2) * revRad, minradius);

      topArc = Arc2d.CreateSED(contourLine1.End, p5, contourLine1.Angle);
      botArc = Arc2d.CreateSED(p6, contourLine2.Start, l34.Angle);

      // A total sweep above a full turn means the construction wrapped around. The leads are then
      // lengthened and joined with a biarc instead.
      if (topArc.SweepAngle + botArc.SweepAngle > Math.PI * 2)
      {
        contourLine2.Reverse();

        Vector2d contourVector1 = Vector2d.CreateFromAngle(contourLine1.Angle);
        Vector2d contourVector2 = Vector2d.CreateFromAngle(contourLine2.Angle);
        double arcStartDiffAngle = contourVector1.SmallestAngle(contourVector2);
        // The lead length must fit an arc of the given radius between the leads. For example,
        // leads 90 degrees apart with r=5 give 5/tan(45°) = 5, which is used when extend is
        // smaller.
        double newLength = Math.Max(extend, minradius / Math.Tan(arcStartDiffAngle / 2.0));

        contourLine1.Length = newLength;
        contourLine2.Length = newLength;

        Calc.Biarc(contourLine1.End, contourLine1.Vector, contourLine2.End, -contourLine2.Vector, ref topArc, ref botArc);
        contourLine2.Reverse();
      }

      topToBottom.Add(topArc);
      topToBottom.Add(botArc);
      topToBottom.Add(contourLine2);

      // Flattening to a 0.01 tolerance lets each node carry its own tool vector.
      topToBottom = topToBottom.Flatten(0.01, FlattenMode.RayFromCentre);

      for (int idx = 0; idx < topToBottom.NodeCount; idx++)
      {
        double param = topToBottom.Param(topToBottom[idx]);
        // Each node's vector is blended from oi1.EndVector to oi2.StartVector by its parameter
        // along the loop, so halfway along gives the average of the two.
        topToBottom[idx].Tag = oi1.EndVector.Interpolate(oi2.StartVector, param);
      }




      newPoly = new Poly2d();
      if (oi1.IsExtensionSegment)
        newPoly.Add(topTrimmedArc1);
      newPoly.Add(topToBottom, false);
      if (oi2.IsExtensionSegment)
        newPoly.Add(topTrimmedArc2);

      // The first and last tags are set exactly, so the loop meets the neighbouring points'
      // vectors.
      newPoly[0].Tag = oi1.EndVector;
      newPoly[newPoly.NodeCount - 1].Tag = oi2.StartVector;

      return newPoly;
    }

    static Poly2d CalcOuterLoop(OffsetInfo oi1, OffsetInfo oi2, bool reversed, Vector3d cornervector)
    {
      Vector3d topVec1 = new Vector3d(oi1.StartVector);
      Vector3d topVec2 = new Vector3d(oi2.EndVector);

      topVec1.RotateZ(oi1.topTrimmedArc.SignedSweepAngle);
      topVec2.RotateZ(-oi2.topTrimmedArc.SignedSweepAngle);

      Line2d contourLine1 = new Line2d(oi1.contourArc.End, 
        oi1.contourArc.End.Polar(oi1.contourArc.EndTangent - Math.PI / 2.0, 20));
      Line2d contourLine2 = new Line2d(oi2.contourArc.Start, 
        oi2.contourArc.Start.Polar(oi2.contourArc.StartTangent - Math.PI / 2.0, 20));

      Arc2d topTrimmedArc1 = oi1.topTrimmedArc;
      Arc2d botTrimmedArc1 = oi1.bottomTrimmedArc;
      CornerMode mode1 = oi1.EndMode;

      Arc2d topTrimmedArc2 = oi2.topTrimmedArc;
      Arc2d botTrimmedArc2 = oi2.bottomTrimmedArc;
      CornerMode mode2 = oi2.StartMode;

      double scale = 1;

      double revRad = reversed ? -1 : 1;

      if (mode2 == CornerMode.OuterLoopStraightBevel)
        mode2 = mode1;
      if (mode1 == CornerMode.OuterLoopStraightBevel)
        mode1 = mode2;

      if (mode1 == CornerMode.OuterLoopStraightBevel && mode2 == CornerMode.OuterLoopStraightBevel)
      {
        mode2 = CornerMode.OuterLoopTopBevel;
        mode1 = CornerMode.OuterLoopTopBevel;
      }

      Arc2d arcFromTop, arcFromBot;

      if (mode1 == CornerMode.OuterLoopTopBevel && mode2 == CornerMode.OuterLoopBotBevel)
      {
        arcFromTop = new Arc2d(topTrimmedArc1);
        arcFromTop = ExtendArcSlightly(arcFromTop, scale, true);

        arcFromBot = new Arc2d(botTrimmedArc2);
        if (!ZeroArcProtect(ref arcFromBot, oi2.topTrimmedArc.Start, oi2.topUnTrimmedArc.StartTangent))
        {
          arcFromBot = arcFromBot.Offset(topTrimmedArc2.Start.Distance(botTrimmedArc2.End) * revRad);
        }
        arcFromBot = trimArc(arcFromBot, contourLine2, false);
        arcFromBot = ExtendArcSlightlyBackwards(arcFromBot, scale, false);
      }
      else
      {
        if (mode1 == CornerMode.OuterLoopBotBevel && mode2 == CornerMode.OuterLoopTopBevel)
        {
          arcFromBot = new Arc2d(botTrimmedArc1);
          if (!ZeroArcProtect(ref arcFromBot, oi1.topTrimmedArc.End, oi1.topUnTrimmedArc.EndTangent))
          {
            arcFromBot = arcFromBot.Offset(topTrimmedArc1.End.Distance(botTrimmedArc1.Start) * revRad);
          }
          arcFromBot = trimArc(arcFromBot, contourLine1, true);
          arcFromBot = ExtendArcSlightly(arcFromBot, scale, false);

          arcFromTop = new Arc2d(topTrimmedArc2);
          arcFromTop = ExtendArcSlightlyBackwards(arcFromTop, scale, true);
        }
        else
        {
          if (mode1 == CornerMode.OuterLoopTopBevel && mode2 == CornerMode.OuterLoopTopBevel)
          {
            arcFromBot = new Arc2d(botTrimmedArc1);
            if (!ZeroArcProtect(ref arcFromBot, oi1.topTrimmedArc.End, oi1.topUnTrimmedArc.EndTangent))
            {
              arcFromBot = arcFromBot.Offset(topTrimmedArc1.End.Distance(botTrimmedArc1.Start) * -revRad);
            }
            arcFromBot = trimArc(arcFromBot, contourLine1, true);
            arcFromBot = ExtendArcSlightly(arcFromBot, scale, false);

            arcFromTop = new Arc2d(botTrimmedArc2);
            if (!ZeroArcProtect(ref arcFromTop, oi2.topTrimmedArc.Start, oi2.topUnTrimmedArc.StartTangent))
            {
              arcFromTop = arcFromTop.Offset(topTrimmedArc2.Start.Distance(botTrimmedArc2.End) * -revRad);
            }
            arcFromTop = trimArc(arcFromTop, contourLine2, false);
            arcFromTop = ExtendArcSlightlyBackwards(arcFromTop, scale, false);
          }
          else
          {
            if (mode1 == CornerMode.OuterLoopBotBevel && mode2 == CornerMode.OuterLoopBotBevel)
            {
              arcFromBot = new Arc2d(topTrimmedArc1);
              arcFromBot = ExtendArcSlightly(arcFromBot, scale, true);

              arcFromTop = new Arc2d(topTrimmedArc2);
              arcFromTop = ExtendArcSlightlyBackwards(arcFromTop, scale, true);
            }
            else
            {
              return null;
            }
          }
        }

      }


      Poly2d loop = new Poly2d();
      loop.Add(arcFromBot);
      loop.AddRaw(new PolyPoint2d((arcFromBot.End.X + arcFromTop.Start.X) * 0.5, (arcFromBot.End.Y + arcFromTop.Start.Y) * 0.5, 0));
      loop.AddRaw(new PolyPoint2d(arcFromTop.Start.x, arcFromTop.Start.y, arcFromTop.Bulge));
      loop.AddRaw(new PolyPoint2d(arcFromTop.End.x, arcFromTop.End.y, 0));

      Vector3d tv0 = new Vector3d(topVec1);
      Vector3d tv1 = new Vector3d(topVec2);

      Vector3d rtv0 = new Vector3d(tv0);
      rtv0.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Calc.AngularDifferance(arcFromBot.StartTangent, arcFromBot.EndTangent, 
                     arcFromBot.Direction)));
      Vector3d rtv1 = new Vector3d(tv1);
      rtv1.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, Calc.AngularDifferance(arcFromTop.StartTangent, arcFromTop.EndTangent, arcFromTop.Direction)));

      loop[0].Tag = tv0;
      loop[1].Tag = rtv0;
      Vector3d cornertv = rtv0.Interpolate(rtv1, 0.5);
      loop[2].Tag = cornertv;
      loop[3].Tag = rtv1;
      loop[4].Tag = tv1;

      return loop;
    }

    static Arc2d trimArc(Arc2d arc, Line2d limit, bool trimEnd)
    {
      return arc;
    }

    static bool ZeroArcProtect(ref Arc2d loopArc, Point2d defaultPoint, double defaultDir)
    {
      double zeroprot = 0.0001;
      if (loopArc.Length < zeroprot)
      {
        loopArc = new Arc2d(defaultPoint, defaultPoint.Polar(defaultDir, zeroprot), 0);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Extends the arc past its end by a chord distance dist. It intersects a circle of radius dist
    /// around the end with the arc's continuation: a straight piece 4·dist long for a line, or the
    /// complementary arc for a curve. With two hits, the one giving the shorter arc wins. Throws
    /// when there is no hit, and returns an unchanged copy for zero length.
    /// </summary>
    static Arc2d ExtendArcSlightly(Arc2d inarc, double dist, bool modstart)
    {
      Arc2d arc = new Arc2d(inarc);
      if (arc.Length <= 0)
        return arc;
      Point2d oldstart = null;
      if (modstart)
      {
        // Holds the original end point, which becomes the new start when modstart is set. Only the
        // extension stub is then left.
        oldstart = new Point2d(arc.End);
      }

      Circle2d circle = new Circle2d(arc.End, dist);

      Arc2d extend = null;
      if (arc.Linear)
      {
        extend = new Arc2d(arc.End, arc.End.Polar(arc.EndTangent, dist * 4), 0);
      }
      else
      {
        extend = arc.Complement();
      }
      List<Point2d> p2d = Intersect2d.ArcCircle(extend, circle);
      if (p2d.Count == 0)
        throw new PartToComplexException("Could not extend arc");
      Point2d ip;
      if (p2d.Count == 1)
      {
        ip = p2d[0];
      }
      else
      {
        Arc2d a1 = new Arc2d(arc);
        Arc2d a2 = new Arc2d(arc);
        a1.SetEnd(p2d[0]);
        a2.SetEnd(p2d[1]);
        if (a1.Length < a2.Length)
          ip = p2d[0];
        else
          ip = p2d[1];
      }
      arc.SetEnd(ip);
      if (modstart)
      {
        arc.SetStart(oldstart);
      }
      return arc;
    }
    /// <summary>
    /// Reverses the arc, extends it, and reverses it back, so the extension goes out before the
    /// start. With modend set, only the backward stub ending at the original start is kept.
    /// </summary>
    static Arc2d ExtendArcSlightlyBackwards(Arc2d arc, double dist, bool modend)
    {
      arc = new Arc2d(arc);
      arc.Reverse();
      arc = ExtendArcSlightly(arc, dist, modend);
      arc.Reverse();
      return arc;
    }

    static Poly2d CalcOuterLoop3(OffsetInfo oi1, OffsetInfo oi2, bool reversed, Vector3d cornervector)
    {
      return null;
    }
  }
}
