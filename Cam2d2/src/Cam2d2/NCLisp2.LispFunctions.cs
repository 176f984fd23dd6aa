/*
 * Exposes geometry, text-marking, setup and simulation functions to a Lisp engine. Each function
 * pulls its arguments from the Cons list in order through the engine's Get*Arg helpers, usually
 * ends with CheckArgSentinel, and then either returns Lisp data built with GrowList or changes
 * state held on the engine. That state includes procSet (filled by CAM initialize), SimNodes (one
 * node appended per Sim* call, in call order), and numtools. numtools is set by SimSetup and read
 * by the tool-set functions, so SimSetup must run before them for their length checks to mean
 * anything. Tube distance, height-field projection, the output file name and the text window also
 * use state kept on the instance.
 */
namespace Cam2d2 {
	using global::System;
	using global::System.IO;
	using ad;
	using Cam2d2.Tube;
	using DALVEREX.Genamo;
	using DALVEREX.DORROTRA;
	using DALVEREX.DORROTRA.CAD;
	using global::System.Collections;
	using global::System.Collections.Generic;
	using global::System.Collections.Specialized;
	using global::System.Diagnostics;
	using global::System.Drawing;
	using global::System.Linq;
	using global::System.Windows.Forms;
	using ILISP = global::DORROTRA.ILISP;
	public partial class NCLisp2 : DORROTRALispEngine {
		// The fields are declared with their initial values in NCLisp2.cs.
		/// <summary>
		/// Projects the points onto the height field whose extents lie closest to the first point,
		/// so pts must hold at least one point. Returns null when there are no height fields or
		/// nothing projects.
		/// </summary>
		private object HMZ(List<Point2d> pts, double dx, double dy) {
			// The height field is chosen by a linear scan for the smallest Extents distance to
			// pts[0]. The comparison is strict, so on a tie the earlier field in HeightFields
			// wins.
			EntityHeightfield entityHeightfield = null;
			double bestDist = double.MaxValue;
			foreach (EntityHeightfield heightField in HeightFields) {
				double dist = heightField.Extents.Distance(pts[0]);
				if (dist < bestDist) {
					bestDist = dist;
					entityHeightfield = heightField;
				}
			}
			if (entityHeightfield == null) {
				return null;
			}
			// Project yields one point/normal pair per hit. How many pairs come back depends on
			// the height field, not on the number of input points.
			List<Pair<Point3d, Vector3d>> list = entityHeightfield.Project(pts);
			if (list.Count <= 0) {
				return null;
			}
			// A single hit is returned directly as ((x y z) (nx ny nz)), not wrapped in a
			// one-element list. Callers must therefore tell the two result shapes apart.
			if (list.Count == 1) {
				Pair<Point3d, Vector3d> pair = list[0];
				// The normal is negated before output. dx and dy are subtracted from x and y only;
				// z is passed through. For example, a hit at (10, 5, 2) with dx=1 and dy=2 becomes
				// (9 3 2).
				pair.Second = -pair.Second;
				ILISP.Cons point = null;
				ILISP.Cons pointTail = null;
				ILISP.LispEngine.GrowList(ref pointTail, ref point, pair.First.x - dx);
				ILISP.LispEngine.GrowList(ref pointTail, ref point, pair.First.y - dy);
				ILISP.LispEngine.GrowList(ref pointTail, ref point, pair.First.z);
				ILISP.Cons normal = null;
				ILISP.Cons normalTail = null;
				ILISP.LispEngine.GrowList(ref normalTail, ref normal, pair.Second.x);
				ILISP.LispEngine.GrowList(ref normalTail, ref normal, pair.Second.y);
				ILISP.LispEngine.GrowList(ref normalTail, ref normal, pair.Second.z);
				ILISP.Cons result = null;
				ILISP.Cons resultTail = null;
				ILISP.LispEngine.GrowList(ref resultTail, ref result, point);
				ILISP.LispEngine.GrowList(ref resultTail, ref result, normal);
				return result;
			}
			List<object> results = new List<object>();
			foreach (Pair<Point3d, Vector3d> item in list) {
				// Builds the same (point normal) shape as the single-hit case for every hit and
				// collects them in order into one Lisp list.
				item.Second = -item.Second;
				ILISP.Cons point = null;
				ILISP.Cons pointTail = null;
				ILISP.LispEngine.GrowList(ref pointTail, ref point, item.First.x - dx);
				ILISP.LispEngine.GrowList(ref pointTail, ref point, item.First.y - dy);
				ILISP.LispEngine.GrowList(ref pointTail, ref point, item.First.z);
				ILISP.Cons normal = null;
				ILISP.Cons normalTail = null;
				ILISP.LispEngine.GrowList(ref normalTail, ref normal, item.Second.x);
				ILISP.LispEngine.GrowList(ref normalTail, ref normal, item.Second.y);
				ILISP.LispEngine.GrowList(ref normalTail, ref normal, item.Second.z);
				ILISP.Cons hit = null;
				ILISP.Cons hitTail = null;
				ILISP.LispEngine.GrowList(ref hitTail, ref hit, point);
				ILISP.LispEngine.GrowList(ref hitTail, ref hit, normal);
				results.Add(hit);
			}
			return ILISP.LispEngine.ArrayToList(results);
		}
		/// <summary>
		/// Arguments are read in the order angle A, axial A, angle B, axial B. Angles are in
		/// radians. Returns null when no tube is set.
		/// </summary>
		private object LISPTubeDist(ILISP.LispEngine L, ILISP.Cons args) {
			double axialA = 0.0;
			double angleA = 0.0;
			double axialB = 0.0;
			double angleB = 0.0;
			L.GetNumberArg(ref args, ref angleA);
			L.GetNumberArg(ref args, ref axialA);
			L.GetNumberArg(ref args, ref angleB);
			L.GetNumberArg(ref args, ref axialB);
			L.CheckArgSentinel(args);
			if (tube == null) {
				return null;
			}
			// The sign of deltaAngle picks the travel direction around the contour, and its
			// magnitude in full turns adds whole contour lengths. For example, a deltaAngle of
			// 2.5π is 1.25 turns, which adds one tube_cntr_length before the partial span is
			// added.
			double deltaAngle = angleB - angleA;
			double turns = Math.Abs(deltaAngle / (Math.PI * 2.0));
			double axialDist = axialB - axialA;
			double aroundDist = 0.0;
			aroundDist += tube_cntr_length * Math.Floor(turns);
			turns -= Math.Floor(turns);
			// Both angles are mapped to points on the tube and then to contour parameters. The
			// wrap by 1.0 below treats one unit of parameter as one loop of the contour.
			double paramA = tube.Contour.Param(tube.GetPointOnTube(angleA));
			double paramB = tube.Contour.Param(tube.GetPointOnTube(angleB));
			double paramSpan;
			// Going forward with paramA=0.9 and paramB=0.1, paramB becomes 1.1, giving a span of
			// 0.2 instead of running backwards 0.8. The negative branch mirrors this.
			if (deltaAngle > 0.0) {
				if (paramB < paramA) {
					paramB += 1.0;
				}
				paramSpan = paramB - paramA;
			} else {
				if (paramB > paramA) {
					paramB -= 1.0;
				}
				paramSpan = paramA - paramB;
			}
			aroundDist += tube_cntr_length * paramSpan;
			// The tube surface is treated as unrolled flat: axial and around-contour distances are
			// the legs of a right triangle.
			return Math.Sqrt(axialDist * axialDist + aroundDist * aroundDist);
		}
		/// <summary>
		/// Takes a list of points, each written (x y extra...), plus an integer mode choosing the
		/// sort strategy. It returns the points reordered, with each point's extras kept.
		/// </summary>
		internal static object LISPPointSort(ILISP.LispEngine L, ILISP.Cons args) {
			object pointsArg = null;
			L.GetArg(ref args, ref pointsArg, true);
			ILISP.Cons points = pointsArg as ILISP.Cons;
			ILISP.Cons input = points;
			if (points == null) {
                ILISP.Errors.BadArgumentType(L, ajm.zez(), pointsArg);
			}
			List<Point2d> unsorted = new List<Point2d>();
			// Each element is parsed by GetPointSortPointArg, which advances points. The loop ends
			// when the list is used up.
			while (points != null) {
				unsorted.Add(GetPointSortPointArg(L, ref points));
			}
			// With zero or one point, the input list itself is returned. The mode argument is then
			// never read and no sentinel check is made.
			if (unsorted.Count <= 1) {
				return input;
			}
			int mode = 0;
			L.GetIntArg(ref args, ref mode);
			L.CheckArgSentinel(args);
			PointSort pointSort;
			// Modes 0–3 are side and up/down sorts with tolerance 0.1, mode 4 sorts by closest
			// point, and modes 5–7 are zig-zags from the named corner. Any other value, negatives
			// included, falls to the upper-right zig-zag.
			switch (mode) {
				case 0:
					pointSort = new PointSortSide(true, 0.1);
					break;
				case 1:
					pointSort = new PointSortSide(false, 0.1);
					break;
				case 2:
					pointSort = new PointSortUpDown(true, 0.1);
					break;
				case 3:
					pointSort = new PointSortUpDown(false, 0.1);
					break;
				case 4:
					pointSort = new PointSortClosest();
					break;
				case 5:
					pointSort = new PointSortZigZag(true, true, SheetCorner.LowerLeft, false, 3.0);
					break;
				case 6:
					pointSort = new PointSortZigZag(true, true, SheetCorner.LowerRight, false, 3.0);
					break;
				case 7:
					pointSort = new PointSortZigZag(true, true, SheetCorner.UpperLeft, false, 3.0);
					break;
				default:
					pointSort = new PointSortZigZag(true, true, SheetCorner.UpperRight, false, 3.0);
					break;
			}
			// The sort starts from a copy of the first input point.
			List<Point2d> sorted = pointSort.Sort(unsorted, new Point2d(unsorted[0]), null);
			ILISP.Cons result = null;
			ILISP.Cons resultTail = null;
			foreach (Point2d item in sorted) {
				ILISP.Cons point = null;
				ILISP.Cons pointTail = null;
				ILISP.LispEngine.GrowList(ref pointTail, ref point, item.x);
				ILISP.LispEngine.GrowList(ref pointTail, ref point, item.y);
				// The extras stored in Tag by GetPointSortPointArg are appended after x and y, so
				// per-point data follows its point through the reordering.
				if (item.Tag is List<object> extras) {
					foreach (object extra in extras) {
						ILISP.LispEngine.GrowList(ref pointTail, ref point, extra);
					}
				}
				ILISP.LispEngine.GrowList(ref resultTail, ref result, point);
			}
			return result;
		}
		private object LISPSpiral(ILISP.LispEngine L, ILISP.Cons args) {
			double centerX = 0.0;
			double centerY = 0.0;
			double innerRadius = 0.0;
			double outerRadius = 0.0;
			double step = 0.0;
			double offset = 0.0;
			L.GetNumberArg(ref args, ref centerX);
			L.GetNumberArg(ref args, ref centerY);
			L.GetNumberArg(ref args, ref innerRadius);
			L.GetNumberArg(ref args, ref outerRadius);
			L.GetNumberArg(ref args, ref step);
			L.GetNumberArg(ref args, ref offset);
			if (outerRadius < innerRadius) {
                ILISP.Errors.Error(L, ajm.zfa());
			}
			// pitch = π(R² − r²)/step is how far the radius grows per full turn. radiusStep
			// spreads that over the 2π/0.5 ≈ 12.57 steps in one turn. For example, r=0, R=10 and
			// step=1 give a pitch of about 314.16 and a radiusStep of about 25.
			double pitch = Math.PI * (outerRadius * outerRadius - innerRadius * innerRadius) / step;
			double angleStep = 0.5;
			double angle = 0.0;
			double radiusStep = pitch / (Math.PI * 2.0 / angleStep);
			Poly2d poly2d = new Poly2d();
			poly2d.Add(innerRadius, 0.0);
			double radius = innerRadius;
			// The spiral is grown to twice the outer radius and then trimmed at the outer circle
			// further down. The 1000-node cap stops a small radiusStep from looping for a very
			// long time: it shows a message and throws.
			while (radius < outerRadius * 2.0) {
				angle += angleStep;
				radius += radiusStep;
				poly2d.Add(Math.Cos(angle) * radius, Math.Sin(angle) * radius);
				if (poly2d.NodeCount > 1000) {
					MessageBox.Show(ajm.zfb());
					throw new Exception(ajm.zfc());
				}
			}
			if (poly2d.EdgeCount > 0) {
				// Rotates the polyline about its start so that the first arc's start tangent
				// points along π/2.
				poly2d.Rotate(Math.PI / 2.0 - poly2d.Arc(0).StartTangent, poly2d.Start);
			}
			Arc2d arc2d = null;
			// Each arc is offset on its own and re-added by start point and bulge. The last arc's
			// end is appended afterwards, because AddRaw only records starts.
			if (offset > 0.0001) {
				Poly2d offsetPoly = new Poly2d();
				foreach (Arc2d item in poly2d) {
					arc2d = item.Offset(offset);
					offsetPoly.AddRaw(new PolyPoint2d(arc2d.Start.x, arc2d.Start.y, arc2d.Bulge));
				}
				if (arc2d != null) {
					offsetPoly.Add(arc2d.End);
				}
				poly2d = offsetPoly;
			}
			// The trim circle is centred on the origin with radius outerRadius+offset. Only the
			// part before the first intersection is kept. Translation to the real centre comes
			// after this step, so the circle and spiral still share the origin here.
			if (poly2d.NodeCount >= 2) {
				Circle2d c = new Circle2d(0.0, 0.0, outerRadius + offset);
				List<Point2d> list = Intersect2d.PolyCircle(poly2d, c);
				if (list.Count > 0) {
					poly2d.Split(poly2d.Param(list[0]), out var poly2d1, out var _);
					poly2d = poly2d1;
				}
			}
			poly2d.Translate(centerX, centerY);
			List<object> segments = new List<object>();
			// Each segment is emitted as (endX endY centerX centerY). A segment's start is the
			// previous segment's end.
			foreach (Arc2d segment in poly2d) {
				ILISP.Cons cons = null;
				ILISP.Cons lst = null;
				ILISP.LispEngine.GrowList(ref lst, ref cons, segment.End.x);
				ILISP.LispEngine.GrowList(ref lst, ref cons, segment.End.y);
				ILISP.LispEngine.GrowList(ref lst, ref cons, segment.Center.x);
				ILISP.LispEngine.GrowList(ref lst, ref cons, segment.Center.y);
				segments.Add(cons);
			}
			return ILISP.LispEngine.ArrayToList(segments);
		}
		/// <summary>
		/// Shows a message, then throws QuitException, so the running script stops and this
		/// function never returns a value.
		/// </summary>
		private object LISPNoLicenseOpen(ILISP.LispEngine L, ILISP.Cons args) {
			MessageBox.Show(ajm.zfd());
			throw new ILISP.QuitException(ajm.zfe());
		}
		/// <summary>
		/// Reads one list element (x y extra...). A non-list element throws. The two leading
		/// numbers become the point, and everything after them is kept in order as a list in Tag,
		/// which may be empty.
		/// </summary>
		private static Point2d GetPointSortPointArg(ILISP.LispEngine L, ref ILISP.Cons args) {
			object item = null;
			L.GetArg(ref args, ref item, false);
			ILISP.Cons cons = item as ILISP.Cons;
			if (cons == null) {
				throw new Exception(ajm.zff());
			}
			double x = 0.0;
			double y = 0.0;
			L.GetNumberArg(ref cons, ref x);
			L.GetNumberArg(ref cons, ref y);
			Point2d point2d = new Point2d(x, y);
			List<object> list = new List<object>();
			point2d.Tag = list;
			while (cons != null) {
				object extra = null;
				L.GetArg(ref cons, ref extra, false);
				list.Add(extra);
			}
			return point2d;
		}
		private object LISPSetOutFile(ILISP.LispEngine L, ILISP.Cons args) {
			string arg = null;
			L.GetStringArg(ref args, ref arg);
			L.CheckArgSentinel(args);
			// The string is stored for later output and also returned, so the Lisp call evaluates
			// to the file name.
			GeneratedOutFile = arg;
			return arg;
		}
		private object LISPCAMInitialize(ILISP.LispEngine L, ILISP.Cons args) {
			double compensationDiameter = 1.0;
			double bevelCompensationDiameter = 1.0;
			bool applyTAC = true;
			bool applyLAG = false;
			bool prematureAbrasiveSplit = false;
			bool applyVOC = false;
			bool piercingAlways = false;
			bool printJob = false;
			bool printCost = false;
			// Argument order is compensation diameter, bevel compensation diameter, TAC, VOC, LAG,
			// premature split and piercing always. Print job and print cost are optional, each
			// read only if arguments remain. Note that VOC comes before LAG.
			L.GetNumberArg(ref args, ref compensationDiameter);
			L.GetNumberArg(ref args, ref bevelCompensationDiameter);
			applyTAC = GetBool(L, ref args);
			applyVOC = GetBool(L, ref args);
			applyLAG = GetBool(L, ref args);
			prematureAbrasiveSplit = GetBool(L, ref args);
			piercingAlways = GetBool(L, ref args);
			if (args != null) {
				printJob = GetBool(L, ref args);
			}
			if (args != null) {
				printCost = GetBool(L, ref args);
			}
			// Diameters are halved into radii; for example, 2.0 becomes a CompensationRadius of
			// 1.0.
			procSet.CompensationRadius = compensationDiameter * 0.5;
			procSet.BevelCompensationRadius = bevelCompensationDiameter * 0.5;
			procSet.ApplyTAC = applyTAC;
			procSet.ApplyLAG = applyLAG;
			procSet.ApplyVOC = applyVOC;
			procSet.PrematureAbrasiveSplit = prematureAbrasiveSplit;
			procSet.PiercingAlways = piercingAlways;
			procSet.PrintJob = printJob;
			procSet.PrintCost = printCost;
			// Set only after every procSet field has been written.
			IsInitialized = true;
			return null;
		}
		private object LISPCLS(ILISP.LispEngine L, ILISP.Cons args) {
			// A missing text window is tolerated.
			textout?.Clear();
			return null;
		}
		private object LISPInclAngle(ILISP.LispEngine L, ILISP.Cons args) {
			Point2d point2d = GetPointArg(L, ref args, false, true);
			Point2d point2d2 = GetPointArg(L, ref args, false, true);
			Point2d point2d3 = GetPointArg(L, ref args, false, true);
			object arg = null;
			L.GetArg(ref args, ref arg, true);
			CheckArgSentinel(args);
			// Any non-nil fourth argument selects CW; nil or an absent argument gives CCW. The
			// three points go to CreateCSE in argument order, and the resulting arc's sweep angle
			// is returned.
			Direction ccw = ((arg != null) ? Direction.CW : Direction.CCW);
			return Arc2d.CreateCSE(point2d, point2d2, point2d3, ccw).SweepAngle;
		}
		private object LISPTransPt(ILISP.LispEngine L, ILISP.Cons args) {
			double dx = 0.0;
			double dy = 0.0;
			double angle = 0.0;
			Point2d point2d = GetPointArg(L, ref args, false, true);
			L.GetNumberArg(ref args, ref dx);
			L.GetNumberArg(ref args, ref dy);
			L.GetNumberArg(ref args, ref angle);
			// Rotation is applied before translation, so dx and dy are not themselves rotated.
			point2d.Rotate(angle);
			point2d.Translate(dx, dy);
			return new ILISP.Cons(point2d.x, new ILISP.Cons(point2d.y, null));
		}
		private object LISPGenText(ILISP.LispEngine L, ILISP.Cons args) {
			double posX = 0.0;
			double posY = 0.0;
			double thickness = 0.0;
			double angle = 0.0;
			double height = 0.0;
			string text = ajm.dkb();
			string attribute = ajm.dkb();
			string fontName = ajm.dkb();
			// Returns null before reading any argument when no material and machine are available.
			if (!CamAPI.GetMatMac(out var material, out var m))
			{
				return null;
			}
			bool special = false;
			L.GetStringArg(ref args, ref text);
			L.GetNumberArg(ref args, ref posX);
			L.GetNumberArg(ref args, ref posY);
			L.GetNumberArg(ref args, ref thickness);
			L.GetNumberArg(ref args, ref angle);
			L.GetNumberArg(ref args, ref height);
			L.GetStringArg(ref args, ref attribute);
			// The font name and the special flag are optional but come as a pair. Without them, a
			// default font is used and special stays false.
			if (args != null) {
				L.GetStringArg(ref args, ref fontName);
				special = GetBoolArg(L, ref args);
			} else {
				fontName = ajm.edn();
			}
			EntityText entityText = new EntityText(fontName, text, new Point2d(posX, posY), angle, height);
			entityText.XJustify = TextJustify.Center;
			entityText.YJustify = TextJustify.Center;
			Point2d center = entityText.Extents.Center;
			// The text is centred on its extents, then the region is shifted so that the extents
			// centre lands exactly on (posX, posY).
			Vector2d vector2d = new Point2d(posX, posY) - entityText.Extents.Center;
			Region2d region2d = entityText.ToRegion(0.01);
			region2d.Translate(vector2d.x, vector2d.y);
			StringWriter stringWriter = new StringWriter();
			// obj is a zero scalar or a zero vector depending on the machine mode. It is passed
			// unchanged to every writer call below.
			object obj = 0.0;
			if (m.UseDORROTRA2LSP) {
				obj = new Vector3d(0.0, 0.0, 0.0);
			}
			// The marking method is 4 for normal text and 128 when the special flag is set.
			int method = 4;
			if (special) {
				method = 128;
			}
			// The global UseDORROTRA2LSP flag is switched to the machine's setting while writing
			// and restored at the end. Without the restore, other writers would keep this
			// machine's mode.
			bool useDORROTRA2LSP = ProcessForm2.UseDORROTRA2LSP;
			ProcessForm2.UseDORROTRA2LSP = m.UseDORROTRA2LSP;
			stringWriter.Write(ajm.hhj());
			Vector3d vector3d = Vector3d.NegZAxis;
			// For each contour: divide it for marking, skip it if empty, write a start command at
			// its first point, write each arc with the next arc for the turn angle (null for the
			// last), then write an end command.
			for (int i = 0; i < region2d.Polys.Count; i++) {
				Poly2d poly2d = PrepMark.DivideMarkingPolyGeometry(m, region2d.Polys[i]);
				if (poly2d.EdgeCount <= 0) {
					continue;
				}
				PolyPoint2d start = poly2d.Start;
				if (m.UseDORROTRA2LSP) {
					ProcessForm2.WriteCommand(stringWriter, 0, ajm.yqn(), listofdata: false, new Point3d(start.x, start.y, thickness), attribute, poly2d.Length, obj, special, null, poly2d.Arc(0).StartAngle, 0.0, false);
				} else {
					ProcessForm2.WriteCommand(stringWriter, 0, ajm.yqn(), start.x, start.y, thickness, attribute, poly2d.Length, obj, null, null, poly2d.Arc(0).StartAngle, 0.0, false);
				}
				for (int j = 0; j < poly2d.EdgeCount; j++) {
					Arc2d a = poly2d.Arc(j);
					Arc2d b = ((j < poly2d.EdgeCount - 1) ? poly2d.Arc(j + 1) : null);
					CommandProcess2.WriteArcOrLine(stringWriter, a, thickness, 0.0, 0.0, 0, material.MarkingSpeed, material.MarkingSpeed, method, PrepCut.TurnAngle(a, b), vector3d, 0.0, inkjet: false, obj, -1.0);
				}
				if (m.UseDORROTRA2LSP) {
					ProcessForm2.WriteCommand(stringWriter, 0, ajm.yqq(), listofdata: false, 0, new Point3d(0.0, 0.0, 0.0));
				} else {
					ProcessForm2.WriteCommand(stringWriter, 0, ajm.yqq(), listofdata: true, 0, 0, 0, 0);
				}
			}
			ProcessForm2.UseDORROTRA2LSP = useDORROTRA2LSP;
			stringWriter.Write(ajm.zfg());
			// The generated text is parsed back as Lisp, and the first form is returned. The
			// caller therefore receives Lisp data, not a string.
			return new ILISP.Scanner().Scan(L, stringWriter.ToString(), ajm.zfh())[0];
		}
		private object LISPIndexToObj(ILISP.LispEngine L, ILISP.Cons args) {
			int index = 0;
			L.GetIntArg(ref args, ref index);
			// Returns the entry for index in PartEntityLUT, or null when the index is absent.
			if (procSet.PartEntityLUT.TryGetValue(index, out var value))
			{
				return value;
			}
			return null;
		}
		private bool GetBool(ILISP.LispEngine L, ref ILISP.Cons args) {
			object arg = null;
			L.GetArg(ref args, ref arg, true);
			// Any non-nil value counts as true; nil and an absent argument count as false.
			return arg != null;
		}
		private int GetInt(ILISP.LispEngine L, ref ILISP.Cons args) {
			int arg = 0;
			L.GetIntArg(ref args, ref arg);
			return arg;
		}
		private double GetDouble(ILISP.LispEngine L, ref ILISP.Cons args) {
			double arg = 0.0;
			L.GetNumberArg(ref args, ref arg);
			return arg;
		}
		private double GetSpeed(ILISP.LispEngine L, ref ILISP.Cons args) {
			double speed = GetDouble(L, ref args);
			// Zero or negative speeds are reported through Errors.Error.
			if (speed <= 0.0) {
				ILISP.Errors.Error(L, ajm.zfi());
			}
			return speed;
		}
		private double GetAcceleration(ILISP.LispEngine L, ref ILISP.Cons args) {
			double acceleration = GetDouble(L, ref args);
			// Zero or negative accelerations are reported the same way as speeds.
			if (acceleration <= 0.0) {
				ILISP.Errors.Error(L, ajm.zfj());
			}
			return acceleration;
		}
		private List<double> GetDoubleArray(ILISP.LispEngine L, ref ILISP.Cons args) {
			ILISP.Cons cons = null;
			object arg = null;
			L.GetArg(ref args, ref arg, true);
			List<double> list = new List<double>();
			// A nil argument yields an empty list rather than an error. A non-list argument is
			// reported as a bad type.
			if (arg == null) {
				return list;
			}
			cons = arg as ILISP.Cons;
			if (cons == null) {
                ILISP.Errors.BadArgumentType(L, ajm.zez(), arg);
			}
			while (cons != null) {
				double item = GetDouble(L, ref cons);
				list.Add(item);
			}
			return list;
		}
		private Vector3d GetVector3d(ILISP.LispEngine L, ref ILISP.Cons args) {
			List<double> doubleArray = GetDoubleArray(L, ref args);
			// Exactly three numbers are required. A nil argument becomes an empty list, which also
			// fails this check.
			if (doubleArray.Count != 3) {
                ILISP.Errors.BadArgumentType(L, ajm.zfk(), args);
			}
			return new Vector3d(doubleArray[0], doubleArray[1], doubleArray[2]);
		}
		private Point3d GetPoint3d(ILISP.LispEngine L, ref ILISP.Cons args) {
			List<double> doubleArray = GetDoubleArray(L, ref args);
			// Same three-number rule as GetVector3d.
			if (doubleArray.Count != 3) {
                ILISP.Errors.BadArgumentType(L, ajm.zfk(), args);
			}
			return new Point3d(doubleArray[0], doubleArray[1], doubleArray[2]);
		}
		private string GetString(ILISP.LispEngine L, ref ILISP.Cons args) {
			string arg = ajm.dkb();
			L.GetStringArg(ref args, ref arg);
			return arg;
		}
		private object LISPSimSetup(ILISP.LispEngine L, ILISP.Cons args) {
			// C# evaluates arguments left to right, so the Get* calls consume the Lisp arguments
			// in written order. The seventh argument is also stored in numtools for the tool-set
			// checks.
			SimNodes.Add(new SimSetup(GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), numtools = GetInt(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetBool(L, ref args), GetInt(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimToolSet(ILISP.LispEngine L, ILISP.Cons args) {
			int index = GetInt(L, ref args);
			List<double> doubleArray = GetDoubleArray(L, ref args);
			// A tool set needs at least numtools−1 offsets; for example, numtools=4 requires
			// three. When numtools is 0 or 1, any length passes.
			if (doubleArray.Count < numtools - 1) {
				ILISP.Errors.Error(L, ajm.zfl());
			}
			SimNodes.Add(new SimToolset(index, doubleArray, GetSpeed(L, ref args), GetInt(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimToolSet2(ILISP.LispEngine L, ILISP.Cons args) {
			int index = GetInt(L, ref args);
			List<double> list = new List<double>();
			// When the offset list is nil, numtools − 1 zeros are used.
			if (args != null) {
				list = GetDoubleArray(L, ref args);
			}
			if (list.Count == 0) {
				for (int i = 0; i < numtools - 1; i++) {
					list.Add(0.0);
				}
			}
			// Applies after the zero fill. A non-empty list shorter than numtools−1 is still
			// rejected.
			if (list.Count < numtools - 1) {
				ILISP.Errors.Error(L, ajm.zfm());
			}
			// After the offsets come a speed (must be positive) and two plain numbers, unlike
			// SimToolSet, which takes a speed and an integer.
			SimNodes.Add(new SimToolset(index, list, GetSpeed(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimDraw(ILISP.LispEngine L, ILISP.Cons args) {
			bool arg = GetBool(L, ref args);
			L.CheckArgSentinel(args);
			SimNodes.Add(new SimDraw(arg));
			return null;
		}
		private object LISPSimDrawRectangle(ILISP.LispEngine L, ILISP.Cons args) {
			double left = GetDouble(L, ref args);
			double bottom = GetDouble(L, ref args);
			double right = GetDouble(L, ref args);
			double top = GetDouble(L, ref args);
			int colorEntry = GetInt(L, ref args);
			double width = GetDouble(L, ref args);
			L.CheckArgSentinel(args);
			SimNodes.Add(new SimDrawRectangle(new Extents2d(left, bottom, right, top), colorEntry, width));
			return null;
		}
		private object LISPSimRapid(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimRapid(GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetSpeed(L, ref args), GetAcceleration(L, ref args), GetDouble(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimDown(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimDown(GetDouble(L, ref args), GetSpeed(L, ref args), GetAcceleration(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimZ(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimZ(GetDouble(L, ref args), GetSpeed(L, ref args), GetAcceleration(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimOn(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimOn(GetBool(L, ref args), GetSpeed(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimLine(ILISP.LispEngine L, ILISP.Cons args) {
			double xpos = GetDouble(L, ref args);
			double ypos = GetDouble(L, ref args);
			double zpos = GetDouble(L, ref args);
			double speed = GetSpeed(L, ref args);
			// Acceleration is read through GetSpeed, so it gets the same positivity check.
			double accel = GetSpeed(L, ref args);
			double angle = GetDouble(L, ref args);
			double xa = xpos;
			double ya = ypos;
			double za = zpos;
			double bulge = 0.0;
			// The optional second point defaults to the first, so xa, ya and za equal xpos, ypos
			// and zpos when omitted. A bulge can be given only after that triple.
			if (args != null) {
				xa = GetDouble(L, ref args);
				ya = GetDouble(L, ref args);
				za = GetDouble(L, ref args);
			}
			if (args != null) {
				bulge = GetDouble(L, ref args);
			}
			L.CheckArgSentinel(args);
			SimNodes.Add(new SimLine(xpos, ypos, zpos, speed, accel, angle, xa, ya, za, bulge));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimTubeMove(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimTubeMove(GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimMoveModel(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimMoveModel(GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimIAIP(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimIAIP(GetBool(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimDrawLine(ILISP.LispEngine L, ILISP.Cons args) {
			// The colour arrives as an integer, is converted through ColorUtil, and the line width
			// is narrowed to float.
			SimNodes.Add(new SimDrawLine(GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), GetDouble(L, ref args), ColorUtil.DORROTRAIntToColor(GetInt(L, ref args)), (float)GetDouble(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimHeadUnit(ILISP.LispEngine L, ILISP.Cons args) {
			string s = GetString(L, ref args);
			bool b = GetBool(L, ref args);
			double x = GetDouble(L, ref args);
			double y = GetDouble(L, ref args);
			double z = GetDouble(L, ref args);
			SimNodes.Add(new SimHeadUnit(s, b, x, y, z));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimProbe(ILISP.LispEngine L, ILISP.Cons args) {
			double probeTip = GetDouble(L, ref args);
			double xPos = GetDouble(L, ref args);
			double yPos = GetDouble(L, ref args);
			double zPos = GetDouble(L, ref args);
			int colorIndex = GetInt(L, ref args);
			// The colour is converted from its integer index before the node is built.
			Color c = ColorUtil.DORROTRAIntToColor(colorIndex);
			float probeLineWidth = (float)GetDouble(L, ref args);
			double probeSpeed = GetDouble(L, ref args);
			SimNodes.Add(new SimProbe(probeTip, xPos, yPos, zPos, c, probeLineWidth, probeSpeed));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimStop(ILISP.LispEngine L, ILISP.Cons args) {
			SimNodes.Add(new SimStop(GetString(L, ref args)));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimArc(ILISP.LispEngine L, ILISP.Cons args) {
			double xPos = GetDouble(L, ref args);
			double yPos = GetDouble(L, ref args);
			double zPos = GetDouble(L, ref args);
			double radius = GetDouble(L, ref args);
			double angle = GetDouble(L, ref args);
			// Any non-nil direction argument gives CW, nil gives CCW. Acceleration is read with
			// GetSpeed and must be positive.
			Direction dir = (GetBool(L, ref args) ? Direction.CW : Direction.CCW);
			double speed = GetSpeed(L, ref args);
			double accel = GetSpeed(L, ref args);
			double turnAngle = GetDouble(L, ref args);
			double xA = xPos;
			double yA = yPos;
			double zA = zPos;
			// The optional end triple defaults to the arc's own position.
			if (args != null) {
				xA = GetDouble(L, ref args);
				yA = GetDouble(L, ref args);
				zA = GetDouble(L, ref args);
			}
			SimNodes.Add(new SimArc(xPos, yPos, zPos, radius, angle, dir, speed, accel, turnAngle, xA, yA, zA));
			L.CheckArgSentinel(args);
			return null;
		}
		private object LISPSimOff(ILISP.LispEngine L, ILISP.Cons args) {
			// Takes no arguments; any argument fails the sentinel check.
			SimNodes.Add(new SimOff());
			L.CheckArgSentinel(args);
			return null;
		}
	}
}
