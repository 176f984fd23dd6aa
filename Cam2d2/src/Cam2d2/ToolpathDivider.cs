/*
 * Splits each segment of a 2D part polyline into shorter pieces so the machine can follow it
 * within its limits. DivideToolpath walks the nodes in pairs and drops segments too short to
 * matter. It can trim each segment to where the tool-offset paths of its neighbours cross, then
 * asks four DivideLength* rules for a maximum piece length and takes the smallest. When that is
 * shorter than the segment, DoDivideSegment emits the start point of every piece with an
 * interpolated tool direction; otherwise only the segment's start point is emitted. Since each
 * segment contributes start points only, the final end point is appended after the loop.
 */
using System;
using DALVEREX;
using DALVEREX.Genamo;

namespace Cam2d2
{
	 /// <summary>
	 /// This function, given a line geometry, will divide it into smaller sections based on a wide variety of conditions.
	 /// </summary>
	 public static class ToolpathDivider
	 {

		  /// <summary>
		  /// Works out whether TAC applies to this cut and passes the answer to the overload that
		  /// takes it explicitly.
		  /// </summary>
		  public static PartPoly DivideToolpath(PrepCut cut, PartPoly inply, Machine2 mac, Material2 mat, ProcessSettings procSet, double maxFlattenAngle, BevelMode bevel)
		  {
			  bool isTac = TACCalculator.TACShouldBeUsed(cut, inply, mac, mat, procSet);
			  return DivideToolpath(cut, inply, mac, mat, procSet, maxFlattenAngle, isTac, bevel);
		  }
		  /// <summary>
		  /// Returns a new polyline, except that a polyline with fewer than two nodes is returned
		  /// as is; points that need no change may be added as the very same objects as in the
		  /// input.
		  /// </summary>
		  public static PartPoly DivideToolpath(PrepCut cut, PartPoly inply, Machine2 mac, Material2 mat, ProcessSettings procSet, double maxFlattenAngle, bool isTac, BevelMode bevel)
		  {
				// With UseDORROTRA2LSP the whole contour goes through the 3D optimizer instead,
				// and the input's contour flags are saved and put back on the converted result.
				if (mac.UseDORROTRA2LSP)
				{
					 ContourFlags tag1 = inply.ContourFlags;
					 PartPoly poly = PrepCut3d.Point3DVec.ToPartPoly(OptimizeToolpathForm.Optimize(inply.ToPoint3DVec(cut.bevel, cut.QualityOverride), isTac, false, !(bevel == BevelMode.NormalBevel), cut));
					 poly.ContourFlags = tag1;
					 return poly;
				}

				int NodeCount = inply.NodeCount;
				if (NodeCount < 2)
				{
					 return inply;
				}

				// prevprevpt and nextnextpt give the neighbouring segments that the compensation
				// trim needs; prevprevpt is null for the first segment and nextnextpt for the
				// last.
				PartPoint prevprevpt = null;
				PartPoint prevpt = inply[0];
				// Anchor of the last kept segment; while segments are dropped it stays put, so a
				// run of tiny segments is measured as one span from this point.
				PartPoint prevptBeforeMeaninglessCheck = prevpt;

				PartPoly res = new PartPoly(inply.ContourFlags);

				for (int i = 1; i < NodeCount; i++)
				{
					 PartPoint nextpt = inply[i];
					 PartPoint nextnextpt = (i + 1 < NodeCount) ? inply[i + 1] : null;

					 double TiltToUseForDetermininingInterpolationPoints = CalcAbsoluteTilt(prevpt, nextpt, mat);

					 if (MeaninglessSegment(prevptBeforeMeaninglessCheck, nextpt, mac, mat, bevel))
					 {
						  // When a segment is dropped and the last emitted point starts an arc,
						  // that arc is refitted through its old midpoint so that it now ends at
						  // nextpt instead of at the dropped point.
						  if (res.NodeCount > 1 && res[res.NodeCount-1].Bulge != 0)
						  {
								Arc2d prevArc = new Arc2d(res[res.NodeCount-1], prevptBeforeMeaninglessCheck, res[res.NodeCount-1].Bulge);
								Arc2d newArc  = Arc2d.Create3p(res[res.NodeCount-1], prevArc.MidPoint, nextpt);
								res[res.NodeCount-1].Bulge = newArc.Bulge;
						  }

						  prevprevpt = prevpt;
						  prevpt = nextpt;
					 }
					 else
					 {
						  double startt;
						  double endt;
						  // startt and endt are parameters from 0 to 1 on this segment where the
						  // compensated corners fall; geometry is only that trimmed part and
						  // drives the length rules, while orig is what gets divided.
						  GetCompensationStartEndParams(cut, prevprevpt, prevpt, nextpt, nextnextpt, mac, out startt, out endt);

						  Arc2d orig = new Arc2d(prevpt, nextpt, prevpt.Bulge);
						  double startBulge;
						  Arc2d geometry = Arc2d.CreateSED(orig.Eval(startt, out startBulge), orig.Eval(endt), startBulge);

						  // Determine how long the segment section is allowed to be.
						  bool doFlatten = false;
						  double divideLength = geometry.Length;
						  double value;
						  if (DivideLengthLongSegments(geometry.Length, mac, out value))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (DivideLengthMeasuring(false, mac, out value))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (DivideLengthLargestSegmentAngle(geometry.SweepAngle, geometry.Length, mac, out value, TiltToUseForDetermininingInterpolationPoints, isTac))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  if (DivideLengthFlattening(geometry, isTac, mac, TiltToUseForDetermininingInterpolationPoints, false, out value, out doFlatten, maxFlattenAngle))
						  {
								divideLength = Math.Min(divideLength, value);
						  }
						  // No rule asks for a shorter piece, so the segment stays whole; a copy
						  // is emitted whenever the bulge must be zeroed, leaving the input
						  // point's arc untouched.
						  if (divideLength >= geometry.Length)
						  {
								if (doFlatten)
								{
									 PartPoint newpt = new PartPoint(prevpt);
									 newpt.Bulge = 0;
									 res.Add(newpt);
								}
								else if (!geometry.Linear && geometry.Start.Distance(geometry.End) < mac.MinChordLength)
								{
									 PartPoint newpt = new PartPoint(prevpt);
									 newpt.Bulge = 0;
									 res.Add(newpt);
								}
								else
								{
									 res.Add(prevpt);
								}
						  }
						  else
						  {
								// Guards the division below against a zero or negative length.
								if (divideLength <= 0)
								{
									 divideLength = 1;
								}
								// DoDivideSegment produces numSplits+1 pieces: the fewest that are
								// no longer than divideLength.
								double numSplits = Math.Ceiling(geometry.Length/divideLength - 1e-9) - 1;
								// For example, a length of 10 with divideLength 3 gives ceil(3.33)
								// - 1 = 3 splits, four pieces of 2.5; the 1e-9 tolerance keeps 9
								// over 3 at 2 splits if the quotient comes out slightly high.
								if (numSplits < 1)
								{
									 numSplits = 1;
								}
								DoDivideSegment(numSplits, startt, endt, orig, prevpt, nextpt, res, doFlatten, mac);
						  }

						  prevprevpt = prevpt;
						  prevpt = nextpt;
						  // Only a kept segment moves the anchor used by the next meaningless
						  // check.
						  prevptBeforeMeaninglessCheck = prevpt;
					 }
				}

				// The loop emits start points only, so the last input point is added here unless
				// it lies too close to the last emitted point; an empty result gets nothing.
				if (res.NodeCount > 0)
				{
					 prevptBeforeMeaninglessCheck = res[res.NodeCount-1];
					 if (!MeaninglessSegment(prevptBeforeMeaninglessCheck, prevpt, mac, mat, bevel))
					 {
						  res.Add(prevpt);
					 }
				}

				return res;
		  }

		  /// <summary>
		  /// Largest angle, in radians, between either point's tool direction and straight down; a
		  /// missing point or direction contributes zero tilt.
		  /// </summary>
		  private static double CalcAbsoluteTilt(PartPoint p1, PartPoint p2, Material2 mat)
		  {
				double abstilt = 0.0;
				if (p1 != null && p1.ToolDir != null)
				{
					 abstilt = p1.ToolDir.Angle(-Vector3d.ZAxis);
				}
				if (p2 != null && p2.ToolDir != null)
				{
					 abstilt = Math.Max(p2.ToolDir.Angle(-Vector3d.ZAxis), abstilt);
				}
				return abstilt;
		  }


		  /// <summary>
		  /// Meaningless means the arc is shorter than MinLineLength and, for a normal bevel cut,
		  /// the tool directions extended through the material also end within MinLineLength of
		  /// each other; a missing direction counts as straight down.
		  /// </summary>
		  private static bool MeaninglessSegment(PartPoint prevpt, PartPoint nextpt, Machine2 mac, Material2 mat, BevelMode bevel)
		  {
				if (new Arc2d(prevpt, nextpt, prevpt.Bulge).Length < mac.MinLineLength)
				{
					 // If this is not a bevel cut, then we can still remove the segment.
					 if (bevel != BevelMode.NormalBevel)
					 {
						  return true;
					 }

						// Compare cutdirs.
						Vector3d dir1 = prevpt.ToolDir;
						if (dir1 == null)
						{
							dir1 = -Vector3d.ZAxis;
						}
						Vector3d dir2 = nextpt.ToolDir;
						if (dir2 == null)
						{
							dir2 = -Vector3d.ZAxis;
						}

						// Project the directions out to the projected positions of prevpt and nextpt after extension.
						ProjectVectorZ(ref dir1, mat.Thickness);
						ProjectVectorZ(ref dir2, mat.Thickness);

						Point3d projectedEnd1 = new Point3d(prevpt.X + dir1.x, prevpt.y + dir1.y, dir1.z);
						Point3d projectedEnd2 = new Point3d(nextpt.X + dir2.x, nextpt.y + dir2.y, dir2.z);

						// Fast distance
						if (projectedEnd1.Distance(projectedEnd2) < mac.MinLineLength)
						{
							 return true;
						}
				
				}
				return false;
		  }

		  /// <summary>
		  /// Sets the length so the vector's vertical part equals the material thickness, thickness
		  /// over the cosine of its angle to straight down; with a 45° tilt and thickness 10 the
		  /// length becomes about 14.14.
		  /// </summary>
		  private static void ProjectVectorZ(ref Vector3d v, double thickness)
		  {
				Vector3d downzaxis = -Vector3d.ZAxis;
				double angle = v.Angle(downzaxis);
				double cosangle = Math.Cos(angle);
				double newlength = thickness / cosangle;
				v.Length = newlength;
		  }

		  /// <summary>
		  /// Returns the chord length that keeps each flattened piece within the deflection, or
		  /// false when the arc is not flattened; lines never are. Flattening comes from the force
		  /// flag, FlattenAllArcs, FlattenBevelArcs with tilt or TAC, certain RTCP settings on a
		  /// tilted arc, or a radius above MaxRadius.
		  /// </summary>
		  internal static bool DivideLengthFlattening(Arc2d subSegment, bool isTac, Machine2 mac, double abstilt, bool forceFlatten, out double subDivLength, out bool doFlatten, double maxSegmentAngle)
		  {
				doFlatten = false;

				if (subSegment.Linear)
				{
					 subDivLength = 0;
					 return false;
				}

				if (forceFlatten || mac.FlattenAllArcs || mac.FlattenBevelArcs && abstilt > 0.001)
				{
					 doFlatten = true;
				}

				if (isTac && mac.FlattenBevelArcs)
				{
					 doFlatten = true;
				}

				if (!doFlatten && mac.RTCPUse && abstilt > 0.001)
				{
					 if (!(DALVEREX.Genamo.Calc.Equals(mac.RTCPExpectX, mac.RTCPMeasureX) &&
						   DALVEREX.Genamo.Calc.Equals(mac.RTCPExpectY, mac.RTCPMeasureY)))
					 {
						  doFlatten = true;
					 }
					 if (mac.HeadType == 4)
					 {
						  doFlatten = true;
					 }
				}

				if (!doFlatten && subSegment.Radius > mac.MaxRadius)
				{
					 doFlatten = true;
				}

				// do the flattening. if maximum segment angle is < 90 we have to restrict the deflection because deflection should be much less than vectorizing accuracy for these segments.
				if (doFlatten)
				{
					 double defl = mac.VectorizingAcc;
					 double radius = subSegment.Radius;

					 if (maxSegmentAngle < Math.PI/2)
					 {
						  // after max segment angle conversion should have segment's vectorizing accuracy around: radius*(1 - cos (2*maxSegmentAngle)), as we want some minimum number of segments in arc
						  double newDefl = radius*(1 - Math.Cos(2*maxSegmentAngle));
						  if (defl > newDefl)
						  {
								defl = newDefl;
						  }
					 }
					 if (defl < 0.0001)
					 {
						  defl = 0.0001;
					 }
					 if (radius < defl)
					 {
						  radius = defl;
					 }
					 // Angle whose chord has a sagitta of defl at this radius: radius 10 and defl
					 // 0.1 give 2*acos(0.99), about 0.283, so pieces about 2.83 long. Clamping
					 // radius to at least defl keeps the acos argument at or above zero.
					 double _angle = 2*Math.Acos(1 - defl/radius);
					 subDivLength = subSegment.Radius*_angle;
					 return true;
				}
				else
				{
					 subDivLength = 0;
					 return false;
				}
		  }

		  /// <summary>
		  /// Scales the segment length by the allowed angle over the actual sweep; a 90° arc 100
		  /// long with a 15° limit gives 16.67, which the caller turns into six pieces. Sweeps
		  /// under 0.0001 count as lines and are left alone.
		  /// </summary>
		  internal static bool DivideLengthLargestSegmentAngle(double segSweepAngle, double segLength, Machine2 mac, out double subDivLength, double abstilt, bool tacon)
		  {
				if (segSweepAngle < 0.0001) // A line, no need to subdivide.
				{
					 subDivLength = 0;
					 return false;
				}

				double maxAngleDivide = mac.LargestSegmentAngle*Kinematics.DEGTORAD;

				if (tacon) // When TAC is on, we need to have division finer than with TAC off.
				{
					 // With TAC, fixed speed mode (or mode 0) on head types up to 2 treats a
					 // tilted segment as untilted; otherwise the tilt is raised to at least one
					 // degree so the tilt limits below apply.
					 if (abstilt > 0.001 && (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == 0) && mac.HeadType <= 2)
					 {
						  abstilt = 0.0;
					 }
					 else
					 {
						  abstilt = Math.Max(abstilt, Kinematics.DEGTORAD);
					 }
				}
				if (!mac.ControllerAngleInterpolation)
				{
					 // Without controller angle interpolation, tilted arcs get another limit: head
					 // types 1 and 2 cap it at 30°, while other heads replace it with a step value
					 // that shrinks as tilt grows, even when the configured limit was smaller.
					 if (mac.HeadType == 1 || mac.HeadType == 2)
					 {
						  if (abstilt >= 0.001)
						  {
								maxAngleDivide = Math.Min(30*Kinematics.DEGTORAD, maxAngleDivide);
						  }
					 }
					 else if (abstilt >= 0.001) // Use angle divides such that the angle of the torch to the control point goes down with increasing tilt angle.
					 {
						  if (abstilt < 10*Kinematics.DEGTORAD)
						  {
								maxAngleDivide = 15.0*Kinematics.DEGTORAD;
						  }
						  else if (abstilt < 20*Kinematics.DEGTORAD)
						  {
								maxAngleDivide = 10.0*Kinematics.DEGTORAD;
						  }
						  else if (abstilt < 35*Kinematics.DEGTORAD)
						  {
								maxAngleDivide = 5.0*Kinematics.DEGTORAD;
						  }
						  else
						  {
								maxAngleDivide = 2.5*Kinematics.DEGTORAD;
						  }
					 }
				}

				if (segSweepAngle > maxAngleDivide)
				{
					 subDivLength = segLength * (maxAngleDivide / segSweepAngle);
					 return true;
				}
				else
				{
					 subDivLength = 0;
					 return false;
				}
		  }

		  /// <summary>
		  /// Applies only when ZAxisOption is 3 and ZMeasure is set; the piece length is the
		  /// measuring distance, the bevel one for 3D/5-axis callers, with non-positive values
		  /// replaced by 1.
		  /// </summary>
		  internal static bool DivideLengthMeasuring(bool is3d5x, Machine2 mac, out double subDivLength)
		  {
				if (mac.ZAxisOption == 3 && mac.ZMeasure)
				{
					 if (is3d5x)
					 {
						  subDivLength = mac.ZMeasureDistBevel;
					 }
					 else
					 {
						  subDivLength = mac.ZMeasureDist;
					 }

					 if (subDivLength <= 0)
					 {
						  subDivLength = 1;
					 }
					 return true;
				}
				else
				{
					 subDivLength = 0;
					 return false;
				}
		  }

		  /// <summary>
		  /// Emits numSplits+1 points, one at the start of each equal parameter step between startt
		  /// and endt, and never nextpt itself. The first piece is measured from parameter 0 and
		  /// the last always ends at 1, so the trimmed ends join their neighbouring pieces. Pieces
		  /// whose chord is below MinChordLength, or every piece when flattening, get a zero bulge.
		  /// </summary>
		  private static void DoDivideSegment(double numSplits, double startt, double endt, Arc2d geometry, PartPoint prevpt, PartPoint nextpt, PartPoly res, bool doFlatten, Machine2 mac)
		  {
				if (numSplits < 0.9999)
				{
					 res.Add(prevpt);
					 return;
				}

				double realt = (endt - startt) / (numSplits + 1);
				prevpt = new PartPoint(prevpt); // defensive copy since it's a side effect to the original

				Arc2d arcBeginning = GetSubArc(geometry, 0, startt + realt);
				PartPoint beginningpt = new PartPoint(prevpt); // deep copy from prevpt
				beginningpt.x = arcBeginning.X1;
				beginningpt.y = arcBeginning.Y1;

				beginningpt.Bulge = doFlatten ? 0 : arcBeginning.Bulge;
				if (arcBeginning.Start.Distance(arcBeginning.End) < mac.MinChordLength)
				{
					 beginningpt.Bulge = 0;
				}

				res.Add(beginningpt); // exclusive end (will be added in next divide or after the previous loop)

				// Tool directions come from the end of the start point's loop and the start of the
				// end point's loop when those exist; the inner points carry no loop.
				Vector3d startDir = beginningpt.loopPoly != null ? beginningpt.loopPoly.Last.Tag as Vector3d : beginningpt.ToolDir;
				Vector3d endDir = nextpt.loopPoly != null ? nextpt.loopPoly.First.Tag as Vector3d : nextpt.ToolDir;

				for (int i = 0; i < numSplits; i++)
				{
					 double start = startt + realt * (i + 1);
					 double end = start + realt;
					 if (i == numSplits - 1)
					 {
						  end = 1;
					 }

					 PartPoint newpt = new PartPoint(prevpt);

					 Arc2d arc = GetSubArc(geometry, start, end);

					 newpt.loopPoly = null;
					 newpt.x = arc.X1;
					 newpt.y = arc.Y1;
					 newpt.Bulge = arc.Bulge;

					 if (doFlatten || arc.Start.Distance(arc.End) < mac.MinChordLength)
					 {
						  newpt.Bulge = 0;
					 }

					 newpt.ToolDir = InterpolateToolDir(startDir, endDir, geometry, start);

					 res.Add(newpt); // exclusive end (will be added in next divide or after the previous loop)
				}
		  }

		  private static Arc2d GetSubArc(Arc2d arc, double t0, double t1)
		  {
				double bulge;
				Point2d start = arc.Eval(t0, out bulge);
				Point2d end = arc.Eval(t1);
				Arc2d arc1 = Arc2d.CreateSED(start, end, bulge);
				return arc1;
		  }

		  /// <summary>
		  /// Blends two tool directions at parameter t in a frame that turns with the arc: endDir
		  /// is rotated back by the signed sweep, blended linearly with startDir, and the result
		  /// rotated forward by sweep times t. So t=0 gives startDir and t=1 gives endDir; on a 90°
		  /// arc with directions equal relative to the path, the midpoint is startDir turned 45°.
		  /// Null directions count as straight down.
		  /// </summary>
		  public static Vector3d InterpolateToolDir(Vector3d startDir, Vector3d endDir, Arc2d geometry, double t)
		  {
				if (startDir == null)
				{
					 startDir = -Vector3d.ZAxis;
				}
				if (endDir == null)
				{
					 endDir = -Vector3d.ZAxis;
				}

				double angle = -geometry.SignedSweepAngle;
				endDir = new Vector3d(endDir);
				endDir.RotateZ(angle);

				Vector3d newDir = new Vector3d(startDir.x + (endDir.x - startDir.x)*t,
													startDir.y + (endDir.y - startDir.y)*t,
													startDir.z + (endDir.z - startDir.z)*t);
				newDir.RotateZ(-angle*t);
				return newDir;
		  }

		  /// <summary>
		  /// Asks for pieces no longer than LongestLine when DivideLongObjects is set and the
		  /// segment exceeds it; on false the out value is 1 and callers ignore it.
		  /// </summary>
		  internal static bool DivideLengthLongSegments(double segmentLenth, Machine2 mac, out double subDivLength)
		  {
				subDivLength = 1;
				if (!mac.DivideLongObjects)
				{
					 return false;
				}
				if (segmentLenth <= mac.LongestLine)
				{
					 return false;
				}
				subDivLength = mac.LongestLine;
				return true;
		  }

		  /// <summary>
		  /// Finds where tool-offset copies of this segment meet those of its neighbours, as
		  /// parameters on this segment; a missing neighbour leaves the bound at 0 or 1. The offset
		  /// is half MaxToolDiameter signed by ParametricLength, so a zero length, zero
		  /// compensation or internal compensation means no trim. Crossed parameters fall back to
		  /// the whole segment.
		  /// </summary>
		  private static void GetCompensationStartEndParams(PrepCut cut, PartPoint prevprevpt, PartPoint prevpt, PartPoint nextpt, PartPoint nextnextpt,
				Machine2 mac, out double startt, out double endt)
		  {
				double distfrompoly = mac.MaxToolDiameter * Math.Sign(cut.ParametricLength);
				distfrompoly *= 0.5;
				if (System.Math.Abs(distfrompoly) < 0.000001 || UseInternalCompensation(cut, mac) || cut.Compensation == 0)
				{
					 // We aren't compensating, so don't modify.
					 startt = 0;
					 endt = 1;
				}
				else
				{
					 Arc2d xyline = new Arc2d(prevpt, nextpt, prevpt.Bulge);

					 if (prevprevpt == null)
					 {
						  startt = 0;
					 }
					 else
					 {
						  Arc2d xyline2 = new Arc2d(prevprevpt, prevpt, prevprevpt.Bulge);
						  startt = GetIntersectionParam(xyline2, xyline, distfrompoly, 0, false);
					 }

					 if (nextnextpt == null)
					 {
						  endt = 1;
					 }
					 else
					 {
						  Arc2d xyline2 = new Arc2d(nextpt, nextnextpt, nextpt.Bulge);
						  endt = GetIntersectionParam(xyline, xyline2, distfrompoly, 1, true);
					 }
				}

				if (startt > endt)
				{
					 startt = 0;
					 endt = 1;
				}
		  }

		  /// <summary>
		  /// Offsets both arcs and intersects them; with no hit it returns the fallback, and with
		  /// two it keeps the one nearer a1's end, the corner the arcs share, read on a1 or a2 as
		  /// paramOnA1 chooses.
		  /// </summary>
		  private static double GetIntersectionParam(Arc2d a1, Arc2d a2, double signedDist, double _default, bool paramOnA1)
		  {
				a1 = a1.Offset(signedDist);
				a2 = a2.Offset(signedDist);

				Point2d sp, ep;
				int isIntersect = DALVEREX.Genamo.Intersect2d.ArcArc(a1, a2, out sp, out ep);

				if (isIntersect == 0)
				{
					 return _default;
				}

				if (isIntersect == 1)
				{
					 if (paramOnA1)
					 {
						  return a1.Param(sp);
					 }
					 else
					 {
						  return a2.Param(sp);
					 }
				}

				// otherwise there are two intersection points, so we must choose the appropriate one.
				if (a1.End.Distance(ep) < a1.End.Distance(sp))
				{
					 sp = ep;
				}

				if (paramOnA1)
				{
					 return a1.Param(sp);
				}
				else
				{
					 return a2.Param(sp);
				}
		  }

		  /// <summary>
		  /// True skips the offset trim: when InternalToolCompensationI is below 2 or the cut has
		  /// any bevel.
		  /// </summary>
		  private static bool UseInternalCompensation(PrepCut cut, Machine2 m)
		  {
				return m.InternalToolCompensationI < 2 || cut.bevel != 0;
		  }
	 }
}
