/*
 * Splits each segment of a 3D/5-axis point list into shorter pieces, reusing the 2D divider's
 * length rules. Each segment is the arc or line through a point's Position, its ArcPos and the
 * next Position. The smallest piece length from those rules and from a limit on cut-direction
 * change decides how many pieces DoDivideSegment emits. Only start points are emitted per segment,
 * and the last point is appended after the loop. Input points can be changed in place and appear
 * in the result as the same objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX;
using DALVEREX.Genamo;

namespace Cam2d2
{
	 /// <summary>
	 /// Contains code for making toolpath divisions of 3D/5-axis toolpaths.
	 /// </summary>
	 public static class ToolpathDivider3d5x
	 {
		  /// <summary>
		  /// Returns a new list of points.
		  /// </summary>
		  public static List<PrepCut3d.Point3DVec> DivideToolpath3d5x(bool isTac, List<PrepCut3d.Point3DVec> pts, Machine2 mac, Material2 mat, Cam2d2.ProcessSettings procSet,
				double maxFlattenAngle, double xyArcsMaxZDiff, bool istube = false)
		  {
				int count = pts.Count;
				if (count < 2)
				{
					 return pts;
				}

				sb = new System.Text.StringBuilder();
				
				PrepCut3d.Point3DVec prevpt = pts[0];
				PrepCut3d.Point3DVec prevptBeforeMeninglessCheck = pts[0];

				List<PrepCut3d.Point3DVec> res = new List<PrepCut3d.Point3DVec>();

				for (int i = 1; i < count; i++)
				{
					 PrepCut3d.Point3DVec nextpt = pts[i];
					 PrepCut3d.Point3DVec nextnextpt = (i + 1 < count) ? pts[i + 1] : null;
					 double TiltToUseForDetermininingInterpolationPoints = CalcAbsoluteTilt3d5x(prevpt, nextpt);
					 // A dropped segment leaves prevpt in place and hands it the next point's
					 // ArcPos and Feed2, so the following segment is measured from the same start
					 // point.
					 if (MeaninglessSegment3d5x(prevpt, nextpt, mac, mat))
					 {
						  prevpt.ArcPos = nextpt.ArcPos; // use only end point feedrate since segment has no meaning
						  prevpt.Feed2 = nextpt.Feed2;
					 }
					 else
					 {
						  Arc3d xyline = new Arc3d(prevpt.Position, prevpt.ArcPos, nextpt.Position);
						  if (xyline.Linear)
						  {
								prevpt.ArcPos = null;
						  }

						  bool doFlatten = false;
						  double divideLength = xyline.Length;
						  double divideLengthDummy = divideLength;
						  double value;

						  // The arc counts as lying flat when start, end and midpoint heights
						  // agree within xyArcsMaxZDiff. A false value is passed as forceFlatten
						  // below, so arcs that change height, tube paths and, without controller
						  // angle interpolation, segments whose cut direction is tilted at either
						  // end are always flattened.
						  bool arcXyEqualZDiff = Calc.Equals(xyline.StartPoint.z, xyline.EndPoint.z, xyArcsMaxZDiff) && Calc.Equals(xyline.StartPoint.z, xyline.MidPoint.z, xyArcsMaxZDiff);
						  if (istube)
						  {
								doFlatten = true;
								arcXyEqualZDiff = false; // no 3d5x arcs for tube path.
						  }
						  if (arcXyEqualZDiff && !mac.ControllerAngleInterpolation)
						  {
								if (!Calc.Equals(prevpt.CutDir.x, 0, 0.001) || !Calc.Equals(prevpt.CutDir.y, 0, 0.001))
								{
									 arcXyEqualZDiff = false; // section at beginning of toolpath is a tilt, so do not flatten.
								}
								if (!Calc.Equals(nextpt.CutDir.x, 0, 0.001) || !Calc.Equals(nextpt.CutDir.y, 0, 0.001))
								{
									 arcXyEqualZDiff = false; // section at end of toolpath is a tilt so do not flatten.
								}
						  }

						  if (ToolpathDivider.DivideLengthLongSegments(xyline.Length, mac, out value))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (ToolpathDivider.DivideLengthMeasuring(true, mac, out value))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (ToolpathDivider.DivideLengthLargestSegmentAngle(xyline.SweepAngle, xyline.Length, mac, out value, TiltToUseForDetermininingInterpolationPoints, isTac))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (ToolpathDivider.DivideLengthFlattening(xyline.To2dArc(), isTac, mac, TiltToUseForDetermininingInterpolationPoints, !arcXyEqualZDiff, out value, out doFlatten, maxFlattenAngle))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (!mac.ControllerAngleInterpolation && DivideLengthMaximumToolpathAngle(prevpt, nextpt, xyline.Length, out value))
						  {
								divideLength = Math.Min(divideLength, value);
						  }

						  // Pieces never get shorter than MinLineLength, whatever the rules ask
						  // for.
						  divideLength = Math.Max(mac.MinLineLength, divideLength);

						  if (divideLength >= xyline.Length)
						  {
								if (doFlatten)
								{
									 PrepCut3d.Point3DVec newpt = new PrepCut3d.Point3DVec(prevpt);
									 newpt.ArcPos = null;
									 res.Add(newpt);
								}
								else
								{
									 res.Add(prevpt);
								}
						  }
						  else
						  {
								// As in the 2D divider, the 1e-9 keeps an exact multiple from
								// gaining an extra piece.
								double numSplits = Math.Ceiling(xyline.Length/divideLength - 1e-9) - 1;
								if (numSplits < 1)
								{
									 numSplits = 1;
								}

								DoDivideSegment(numSplits, xyline, prevpt, nextpt, res, doFlatten, mac);
						  }

						  prevpt = nextpt;
					 }
				}

				if ((res.Count > 0) && !(MeaninglessSegment3d5x(res[res.Count-1], prevpt, mac, mat)))
				{
					 res.Add(prevpt);
				}

				return res;
		  }

		  /// <summary>
		  /// Asks for enough pieces that the cut direction turns by less than the limit per piece;
		  /// a turn of 2.5 times the limit gives 3 pieces, each a third of the length. Below the
		  /// limit it returns false.
		  /// </summary>
		  private static bool DivideLengthMaximumToolpathAngle(PrepCut3d.Point3DVec prevpt, PrepCut3d.Point3DVec nextpt, double arcLength, out double subDivLength)
		  {
				double MAX_TOOLPATH_NORMAL_ANGLE_BETWEEN_POINTS = 0.054105206811824215; // 3.1 degrees
				double angle = prevpt.CutDir.Angle(nextpt.CutDir);
				subDivLength = arcLength;
				if (angle < MAX_TOOLPATH_NORMAL_ANGLE_BETWEEN_POINTS)
				{
					 return false;
				}
				double numSplits = Math.Max(1, Math.Ceiling(angle/MAX_TOOLPATH_NORMAL_ANGLE_BETWEEN_POINTS));
				subDivLength = arcLength / numSplits;
				return true;
		  }

		  /// <summary>
		  /// Emits numSplits+1 points at equal parameter steps, starting with a copy of prevpt and
		  /// never nextpt itself. Each point carries feeds for its piece's start and end,
		  /// interpolated from prevpt.Feed to prevpt.Feed2, and a cut direction blended along the
		  /// arc, or linearly when prevpt asks for that.
		  /// </summary>
		  private static void DoDivideSegment(double numSplits, Arc3d geometry, PrepCut3d.Point3DVec prevpt, PrepCut3d.Point3DVec nextpt, List<PrepCut3d.Point3DVec> res,
				bool doFlatten, Machine2 mac)
		  {
				if (numSplits < 0.9999)
				{
					 res.Add(prevpt);
					 return;
				}

				int numSubarcs = (int)(numSplits + 0.5);

				double deltaT = 1 / (numSplits + 1);
				PrepCut3d.Point3DVec newpt = new PrepCut3d.Point3DVec(prevpt);

				double prevt = 0;
				double tval = deltaT;
				for (int i = 0; i <= numSubarcs; i++)
				{
					 Point3d geoPt = geometry.Eval(tval);

					 PrepCut3d.Point3DVec lastpt = new PrepCut3d.Point3DVec(prevpt);
					 lastpt.Position = geoPt;
					 lastpt.CutDir = geometry.InterpolateVectors(prevpt.CutDir, nextpt.CutDir, tval, true, true);

					 if (prevpt.UseLinearInterpolation)
					 {
						  lastpt.CutDir = prevpt.CutDir.Interpolate(nextpt.CutDir, tval);
					 }

					 double startFeed = prevpt.Feed;
					 double endFeed = prevpt.Feed2;
					 newpt.Feed = startFeed + (endFeed - startFeed)*(tval - deltaT);
					 newpt.Feed2 = startFeed + (endFeed - startFeed)*tval;

					 // A piece keeps an arc only when the segment had one, flattening is off and
					 // its chord reaches MinChordLength; its ArcPos is then the arc point halfway
					 // through the piece's parameter range.
					 if (doFlatten || newpt.Position.Distance(lastpt.Position) < mac.MinChordLength)
					 {
						  newpt.ArcPos = null;
					 }
					 else if (prevpt.ArcPos != null)
					 {
						  Point3d geoPt2 = geometry.Eval((prevt + tval) / 2);
						  newpt.ArcPos = geoPt2;
					 }
					 res.Add(newpt);

					 // Each pass builds the next piece's start point ahead of time; the one built
					 // in the last pass, at parameter 1, is discarded.
					 newpt = lastpt;
					 prevt = tval;
					 tval += deltaT;
				}

		  }

		  /// <summary>
		  /// Meaningless when the segment is shorter than MinLineLength and the points reached by
		  /// adding each CutDir to its Position lie no further apart than MinLineLength.
		  /// </summary>
		  private static bool MeaninglessSegment3d5x(PrepCut3d.Point3DVec prevpt, PrepCut3d.Point3DVec nextpt, Machine2 mac, Material2 mat)
		  {
				if (new Arc3d(prevpt.Position, prevpt.ArcPos, nextpt.Position).Length >= mac.MinLineLength)
				{
					 return false;
				}

				Point3d projectedEnd1 = prevpt.Position + prevpt.CutDir;
				Point3d projectedEnd2 = nextpt.Position + nextpt.CutDir;

				// Fast Distance
				if (projectedEnd1.Distance(projectedEnd2) > mac.MinLineLength)
				{
					 return false;
				}
				return true;
		  }

		  private static double CalcAbsoluteTilt3d5x(PrepCut3d.Point3DVec p1, PrepCut3d.Point3DVec p2)
		  {
				double abstilt = 0.0;
				if (p1 != null && p1.CutDir != null)
				{
					 abstilt = p1.CutDir.Angle(Vector3d.ZAxis); // Note: Cut dir is downwards along the part when the torch is at a normal cutting angle (-90 from horizontal)
				}
				if (p2 != null && p2.CutDir != null)
				{
					 abstilt = Math.Max(p2.CutDir.Angle(Vector3d.ZAxis), abstilt); // Note: Cut dir is downwards along the part when the torch is at a normal cutting angle (-90 from horizontal)
				}
				return abstilt;
		  }

		  private static System.Text.StringBuilder sb = new System.Text.StringBuilder();
	 }
}
