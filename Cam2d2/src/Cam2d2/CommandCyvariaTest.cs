/*
 * Holds a user command whose Execute gathers the selected poly entities into a region and marks
 * the region's central point with a red circle of radius 2. The class also holds geometry helpers.
 * One set writes laser code: it flattens the selection, joins the open pieces, orders the pieces
 * greedily by nearest start point and writes a text file. Another picks A/B head angles along an
 * arc from a HeadKinematic solver. The rest fit one arc over two segments by minimising the
 * largest deviation found with Calc.FindMin, or build offsets through the nested OffsetSegment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DORROTRA.ILISP;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class CommandCyvariaTest : IUserCommand
	{
		/// <summary>
		/// Supplies the translated menu name, a fixed id string and an empty shortcut; the same id
		/// string is passed to CommandCustom.Add only when CoreAPI.InIDE is true.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LanguageMngr.GetTranslation("TestProgram1Page", "CyvariaTest");
			unique_id = "{cee597f3-115d-4d73-9a71-207c515e337f}";
			if (CoreAPI.InIDE == true)
			{
				CommandCustom.Add("{cee597f3-115d-4d73-9a71-207c515e337f}", false);
			}
			shortkey = new ShortCutEx("");
		}

		/// <summary>
		/// Lets the user pick one entity, and the filter admits only EntityPoly. Any input result
		/// other than OK returns null, so callers must test for null before using the poly.
		/// </summary>
		DALVEREX.Genamo.Poly2d GetPoly(string prompt)
		{
			DALVEREX.Genamo.LinkListNode<Entity> entity;
			InputResult input_result = CoreAPI.SelectEntity(out entity, prompt, null, new EntityFilterDelegate((Entity e) => e is DALVEREX.DORROTRA.CAD.EntityPoly));
			if (input_result != InputResult.OK)
			{
				return null;
			}
			else
			{
				return entity.Data.As<DALVEREX.DORROTRA.CAD.EntityPoly>().Poly;
			}
		}
		/// <summary>
		/// Same pick pattern as GetPoly, restricted to EntitySpline; only the first Bezier segment
		/// (index 0) is returned.
		/// </summary>
		Bezier2d GetBezier(string prompt)
		{
			LinkListNode<Entity> entity;
			InputResult input_result = CoreAPI.SelectEntity(out entity, prompt, null, new EntityFilterDelegate((Entity e) => e is DALVEREX.DORROTRA.CAD.EntitySpline));
			if (input_result != InputResult.OK)
			{
				return null;
			}
			else
			{
				return entity.Data.As<DALVEREX.DORROTRA.CAD.EntitySpline>().Bezier[0];
			}
		}

		/// <summary>
		/// Blends x, y and the vector length separately, then rebuilds z so the result has the
		/// blended length. The root is always non-negative, so a negative z in the inputs is not
		/// kept, and Sqrt yields NaN when the blended x²+y² exceeds the blended length squared.
		/// </summary>
		private Vector3d InterpolateSpecial(Vector3d v1, Vector3d v2, double t)
		{
			double x = Calc.Interpolate(v1.x, v2.x, t);
			double y = Calc.Interpolate(v1.y, v2.y, t);
			double length = Calc.Interpolate(v1.Length, v2.Length, t);
			double z = Math.Sqrt(length * length - x * x - y * y);
			return new Vector3d(x, y, z);
		}

		/// <summary>
		/// The export order is: select, split into closed and open pieces, join the open ones, sort
		/// by travel distance, then ask for the file name. Cancelling either the selection or the
		/// save dialog returns before anything is written.
		/// </summary>
		private void DumpLaserCode()
		{
			InputSelect sel = new InputSelect(LanguageMngr.GetTranslation("TransferLaserCode", "Select profile:"), null, InputSelectStyle.Reselect);
			if (sel.Activate() != InputResult.OK) return;
			LinkedList<Poly2d> plist = new LinkedList<Poly2d>();
			Join2d join = new Join2d();
			foreach (LinkListNode<Entity> entity in sel.SelectedEntites)
			{
				// Each entity is turned into a region at 0.01 tolerance and flattened to outer
				// contours. Closed polys go straight to the output list, and open pieces wait in
				// the Join2d so they can be joined at 0.0001.
				foreach (Poly2d p in entity.Data.ToRegion(0.01).Flatten(0.01, FlattenMode.OuterOnly))
				{
					if (p.Closed)
					{
						plist.AddLast(p);
						continue;
					}
					join.Add(p);
				}
			}
			foreach (Poly2d p in join.Compute(0.0001))
			{
				plist.AddLast(p);
			}
			plist = SortPolys(plist);

			SaveFileDialog save = new SaveFileDialog();
			save.Filter = LanguageMngr.GetTranslation("ProgramText", "Programfiles") + "|*.txt";
			if (save.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			// Four header lines come first. Each poly then writes its start point, an "L L" line
			// and the end point of every segment, followed by a "#" line; segments are written
			// only as end points with three decimals, so no bulge reaches the file.
			using (StreamWriter sw = File.CreateText(save.FileName))
			{
				sw.WriteLine("#");
				sw.WriteLine("% Records: 1");
				sw.WriteLine("% Records start at line 6");
				sw.WriteLine("% M01 Temperature: 0");
				foreach (Poly2d p in plist)
				{
					sw.WriteLine("{0} {1}", Format.RealToString(p.Start.X, 3, true), Format.RealToString(p.Start.Y, 3, true));
					sw.WriteLine("L L");
					foreach (Arc2d arc in p)
					{
						sw.WriteLine("{0} {1}", Format.RealToString(arc.End.X, 3, true), Format.RealToString(arc.End.Y, 3, true));
					}
					sw.WriteLine("#");
				}
				sw.Close();
			}
			MessageBox.Show(LanguageMngr.GetTranslation("TransferLaserCode", "Done."));
		}

		/// <summary>
		/// Greedy nearest-neighbour ordering that starts at the origin. Each step takes the poly
		/// whose start is closest to the current tool point, then moves the tool to that poly's
		/// end. With starts at (10,0) and (2,0), the (2,0) poly comes first. The input list is
		/// emptied as nodes are removed.
		/// </summary>
		private LinkedList<Poly2d> SortPolys(LinkedList<Poly2d> tocut)
		{
			Point2d tool = new Point2d(0, 0);
			LinkedList<Poly2d> list = new LinkedList<Poly2d>();
			while (tocut.Count > 0)
			{
				LinkedListNode<Poly2d> smallestPoly = FindClosestPoly(tocut, tool);
				list.AddLast(smallestPoly.Value);
				tool = smallestPoly.Value.End;
				tocut.Remove(smallestPoly);
			}
			return list;
		}

		/// <summary>
		/// Linear scan by start-point distance; the strict comparison keeps the earlier node on
		/// ties. An empty list throws when First.Next is read, and SortPolys only calls this while
		/// Count &gt; 0.
		/// </summary>
		private LinkedListNode<Poly2d> FindClosestPoly(LinkedList<Poly2d> tocut, Point2d tool)
		{
			LinkedListNode<Poly2d> minpoly = tocut.First;
			for (LinkedListNode<Poly2d> node = tocut.First.Next; node != null; node = node.Next)
			{
				if (tool.Distance(node.Value.Start) < tool.Distance(minpoly.Value.Start))
				{
					minpoly = node;
				}
			}
			return minpoly;
		}


		/// <summary>
		/// Measures the tool direction's angle in the y-z plane and returns the X-axis rotation
		/// that brings that angle to asin(-cos(maxTilt)). For example, maxTilt 0 and toolDir
		/// (0,0,-1) give asin(-1) - asin(-1) = 0. A direction with y and z both zero makes
		/// toolSideTilt 0 and the result NaN.
		/// </summary>
		private double OptimizeTilt(double maxTilt, Vector3d toolDir)
		{
			double toolSideTilt = new Vector2d(toolDir.y, toolDir.z).Length;
			double toolSideAngle = Math.Asin(toolDir.z / toolSideTilt);
			double newAngle = Math.Asin(-Math.Cos(maxTilt)) - toolSideAngle;
			Vector3d optimalDir = new Vector3d(toolDir);
			Matrix3d m = Matrix3d.Rotate(Point3d.Origo, Vector3d.XAxis, newAngle);
			optimalDir.Transform(m);
			double angl = optimalDir.Angle(-Vector3d.ZAxis);

			return newAngle;
		}

		/// <summary>
		/// The result lies in the plane only when planeNormal has unit length, because the removed
		/// component is scaled by the raw dot product.
		/// </summary>
		private Vector3d ProjectVectorOnPlane(Vector3d v, Vector3d planeNormal)
		{
			return v - planeNormal * planeNormal.Dot(v);
		}

		/// <summary>
		/// Atan2 of the triple product and the dot product gives an angle in (-π, π], positive when
		/// a turns toward b counterclockwise about n; the lengths of a and b cancel out. For a = X,
		/// b = Y and n = Z, this is atan2(1, 0) = π/2.
		/// </summary>
		private double SignedAngle(Vector3d a, Vector3d b, Vector3d n)
		{
			return Math.Atan2(a.Cross(b).Dot(n), a.Dot(b));
		}

		/// <summary>
		/// Removes each vector's component along n (assuming unit n), then takes Atan of the ratio
		/// of the triple product to the dot product. Because it uses Atan, results stay within
		/// (-π/2, π/2): unit vectors 135° apart give a ratio of 0.707/-0.707 = -1 and a result of
		/// -45°.
		/// </summary>
		private double ProjectedSignedAngle(Vector3d a, Vector3d b, Vector3d n)
		{
			double c1x;
			double c1y;
			double c1z;
			double c2x;
			double c2y;
			double c2z;

			double m1 = a.x * n.x + a.y * n.y + a.z * n.z;
			double m2 = b.x * n.x + b.y * n.y + b.z * n.z;

			double m1x = n.x * m1;
			double m1y = n.y * m1;
			double m1z = n.z * m1;
			double m2x = n.x * m2;
			double m2y = n.y * m2;
			double m2z = n.z * m2;

			c1x = a.x - m1x;
			c1y = a.y - m1y;
			c1z = a.z - m1z;
			c2x = b.x - m2x;
			c2y = b.y - m2y;
			c2z = b.z - m2z;

			double angleDot = c1x * c2x + c1y * c2y + c1z * c2z;
			double angleCross_x = c1y * c2z - c1z * c2y;
			double angleCross_y = c1z * c2x - c1x * c2z;
			double angleCross_z = c1x * c2y - c1y * c2x;
			return Math.Atan((angleCross_x * n.x + angleCross_y * n.y + angleCross_z * n.z) / angleDot);
		}

		/// <summary>
		/// Turns the start direction forward by t of the sweep and the end direction back by (1-t)
		/// of the sweep, then blends the two linearly. At t = 0 this returns startDir and at t = 1
		/// it returns endDir.
		/// </summary>
		private Vector2d InterpolateVectorsRP(Arc2d arc, Vector2d startDir, Vector2d endDir, double t)
		{
			Vector2d dir1 = new Vector2d(startDir);
			Vector2d dir2 = new Vector2d(endDir);

			double angle = arc.SignedSweepAngle;
			dir1.Rotate(angle * t);
			dir2.Rotate(-angle * (1 - t));

			return dir1 + (dir2 - dir1) * t;
		}

		/// <summary>
		/// Blends first and rotates afterwards. At t = 1 the result is endDir turned by the full
		/// sweep, whereas InterpolateVectorsRP returns endDir unchanged.
		/// </summary>
		private Vector2d InterpolateVectorsRP2(Arc2d arc, Vector2d startDir, Vector2d endDir, double t)
		{
			Vector2d dir1 = new Vector2d(startDir);
			Vector2d dir2 = new Vector2d(endDir);

			Vector2d dir = dir1 + (dir2 - dir1) * t;

			double angle = arc.SignedSweepAngle;
			dir.Rotate(angle * t);

			return dir;
		}

		/// <summary>
		/// Adds both arcs in red and yellow, calls RedrawHalt, then erases them, so neither arc
		/// stays in the drawing.
		/// </summary>
		private void FitCallback(Arc2d a1, Arc2d a2)
		{
			LinkListNode<Entity> e1 = DALVEREX.DORROTRA.CAD.CadAPI.AddArc(a1, CadColor.Red);
			LinkListNode<Entity> e2 = DALVEREX.DORROTRA.CAD.CadAPI.AddArc(a2, CadColor.Yellow);
			CoreAPI.RedrawHalt();
			CoreAPI.CurrentDrawing.EraseEntity(e1);
			CoreAPI.CurrentDrawing.EraseEntity(e2);
		}

		/// <summary>
		/// Closed-form solve for two vectors with prescribed dot products against v1 and v2; z is
		/// chosen so that the dot product with v2 equals cos(a2). The two results differ only in
		/// the sign taken for Math.Sqrt(q). A negative q gives NaN, and a zero small_d, (e*c - f*b)
		/// or f gives infinite or NaN components.
		/// </summary>
		private List<Vector3d> FindVectorsWithAnglesTo(Vector3d v1, double a1, Vector3d v2, double a2)
		{
			double cosa1 = Math.Cos(a1);
			double cosa2 = Math.Cos(a2);
			double a = v1.x;
			double b = v1.y;
			double c = v1.z;
			double d = v2.x;
			double e = v2.y;
			double f = v2.z;

			double a2a2 = a * a;
			double b2 = b * b;
			double c2 = c * c;
			double d2 = d * d;
			double e2 = e * e;
			double f2 = f * f;
			double cosa12 = cosa2 * cosa2;
			double c2c2 = cosa1 * cosa1;
			double q = (-cosa12 + e2 + d2) * c2 + (-2 * e * f * b - 2 * f * d * a + 2 * f * cosa1 * cosa2) * c +
			(-cosa12 + f2 + d2) * b2 + (2 * e * cosa1 * cosa2 - 2 * d * e * a) * b +
			(-cosa12 + f2 + e2) * a2a2 + (2 * d * cosa1 * cosa2) * a +
			(-f2 - e2 - d2) * c2c2;
			double small_d = (e2 + d2) * c2 + (-2 * e * f * b - 2 * d * f * a) * c +
			(f2 + d2) * b2 - 2 * d * e * a * b +
			(f2 + e2) * a2a2;
			double v = Math.Sqrt(q) * (e * c - f * b) + d * cosa2 * c2 + (-f * cosa2 * a - d * f * cosa1) * c + d * cosa2 * b2 + (-e * cosa2 * a - d * e * cosa1) * b + (f2 + e2) * cosa1 * a;
			double x0 =  v/ small_d;
			double x1 = -(Math.Sqrt(q) * (e * c - f * b) - d * cosa2 * c2 + (f * cosa2 * a + d * f * cosa1) * c - d * cosa2 * b2 + (e * cosa2 * a + d * e * cosa1) * b + (-f2 - e2) * cosa1 * a) / small_d;
			double y0 = -((d * c - f * a) * x0 - cosa2 * c + f * cosa1) / (e * c - f * b);
			double y1 = -((d * c - f * a) * x1 - cosa2 * c + f * cosa1) / (e * c - f * b);
			double z0 = -(e * y0 + d * x0 - cosa2) / f;
			double z1 = -(e * y1 + d * x1 - cosa2) / f;
			return new List<Vector3d>()
			{
				new Vector3d(x0, y0, z0),
				new Vector3d(x1, y1, z1)
			};
		}

		/// <summary>
		/// Only a Cancel result stops the command; other non-OK results go on with whatever the
		/// selection holds. Items that are not EntityPoly are skipped, and nothing is drawn when no
		/// poly was found.
		/// </summary>
		public void Execute()
		{
			InputSelect sel = new InputSelect(LanguageMngr.GetTranslation("DynSpecialFunctions", "Select polys:"), null, InputSelectStyle.Reselect);
			if (sel.Activate() == InputResult.Cancel) return;
			Region2d polys = new Region2d();
			foreach (LinkListNode<Entity> item in sel.SelectedEntites)
			{
				DALVEREX.DORROTRA.CAD.EntityPoly p = item.Data as DALVEREX.DORROTRA.CAD.EntityPoly;
				if (p != null)
				{
					polys.Add(p.Poly);
				}
			}
			if (polys.Count > 0)
			{
				Point2d ce = polys.GetCentralPoint();
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new DALVEREX.DORROTRA.CAD.EntityCircle(ce.x, ce.y, 2) { Color = (int)ColorData.Red });
			}
		}

		/// <summary>
		/// Runs Intersect3d.QuadSegment3 on a quad and a segment built from fixed coordinates.
		/// </summary>
		private void TESTQUADINTERSECT()
		{
			DALVEREX.Genamo.Point3d v1 = new DALVEREX.Genamo.Point3d(17.199139824925375, 33.10836269328426, 42.39489359822895);
			DALVEREX.Genamo.Point3d v2 = new DALVEREX.Genamo.Point3d(17.199139824924274, 33.10836269328426, 40.870893598228946);
			DALVEREX.Genamo.Point3d v3 = new DALVEREX.Genamo.Point3d(17.20709553202351, 32.99364202900016, 40.87095683017663);
			DALVEREX.Genamo.Point3d v4 = new DALVEREX.Genamo.Point3d(17.20709553202461, 32.99364202900016, 42.39495683017663);
			DALVEREX.Genamo.Point3d L2 = new DALVEREX.Genamo.Point3d(17.208274556151355, 33.0412959930556, 41.63293044900505);
			DALVEREX.Genamo.Point3d L3 = new DALVEREX.Genamo.Point3d(17.193101778429078, 32.9140834521503, 41.633001182588345);
			Quad3d vert = new Quad3d(v1, v2, v3, v4);
			Line3d line = new Line3d(L2, L3);
			DALVEREX.Genamo.Point3d cp;
			Intersect3d.QuadSegment3(vert, line, out cp);
		}
		/// <summary>
		/// abab holds (A, B) pairs. For each pair, the tool direction at the midpoint between the
		/// previous and the candidate angles is compared with the direction halfway along the arc
		/// from the previous direction to targetDir. The pair with the smallest angle wins; the
		/// first pair is the default and ties keep the earlier one. abab must hold at least one
		/// whole pair.
		/// </summary>
		private void GetLeastSuqaredSolution(HeadKinematic solver, double preva, double prevb, Arc2d arc, Vector3d targetDir, double[] abab, out double nexta, out double nextb)
		{
			Vector3d interpolated = arc.InterpolateVectors(solver.GetToolDir(preva, prevb), targetDir, 0.5);
			nexta = abab[0];
			nextb = abab[1];

			double ra = (nexta + preva) / 2;
			double rb = (nextb + prevb) / 2;
			Vector3d rd = solver.GetToolDir(ra, rb);
			double minDist = interpolated.Angle(rd);
			for (int i = 2; i < abab.Length; i = i + 2)
			{
				double a = abab[i];
				double b = abab[i + 1];
				ra = (a + preva) / 2;
				rb = (b + prevb) / 2;
				rd = solver.GetToolDir(ra, rb);
				if (interpolated.Angle(rd) < minDist)
				{
					minDist = interpolated.Angle(rd);
					nexta = abab[i];
					nextb = abab[i + 1];
				}
			}
		}

		/// <summary>
		/// The solver's A values (even indices) are changed in place, and the B values are left
		/// untouched.
		/// </summary>
		private List<Tuple<Point2d, double, double>> GetNextABCW(HeadKinematic solver, double preva, double prevb, Arc2d arc, Vector3d toolDir)
		{
			double[] allAngles;
			if (!solver.GetMotorAngles(toolDir, out allAngles))
			{
				throw new Exception("Unable to solve kinematics for " + toolDir + ".");
			}
			double bestA, bestB, bestA2, bestARev, bestB2, bestBRev;

			// Moves each A into [preva, preva+2π). For example, preva = 0 and A = 7 give 7 - 2π ≈
			// 0.717.
			for (int i = 0; i < allAngles.Length; i = i + 2)
			{
				while (allAngles[i] > preva)
				{
					allAngles[i] -= 2 * Math.PI;
				}
				while (allAngles[i] < preva)
				{
					allAngles[i] += 2 * Math.PI;
				}
			}
			GetLeastSuqaredSolution(solver, preva, prevb, arc, toolDir, allAngles, out bestA2, out bestB2);

			// Shifting by 2π puts every A in [preva-2π, preva), so the second search only sees A
			// values at or below the previous one.
			for (int i = 0; i < allAngles.Length; i = i + 2)
			{
				allAngles[i] -= 2 * Math.PI;
			}
			GetLeastSuqaredSolution(solver, preva, prevb, arc, toolDir, allAngles, out bestARev, out bestBRev);

			// A linear segment compares the two winners directly. A clockwise arc takes the upward
			// set, and any other direction takes the downward set.
			if (arc.Linear)
			{
				GetLeastSuqaredSolution(solver, preva, prevb, arc, toolDir, new double[] { bestA2, bestB2, bestARev, bestBRev }, out bestA, out bestB);
			}
			else if (arc.Direction == Direction.Clockwise)
			{
				bestA = bestA2;
				bestB = bestB2;
			}
			else
			{
				bestA = bestARev;
				bestB = bestBRev;
			}

			return new List<Tuple<Point2d, double, double>>() {
				new Tuple<Point2d, double, double>( arc.End, bestA, bestB)
			};
		}

		/// <summary>
		/// Sum of squared A and B differences.
		/// </summary>
		private double GetError(double preva, double besta, double prevb, double bestb)
		{
			double da = preva - besta;
			double db = prevb - bestb;
			return da * da + db * db;
		}

		/// <summary>
		/// Draws a quarter circle of radius 100 and 11 direction lines for t = 0, 0.1 … 1; the
		/// 1.00001 bound lets the last step through despite rounding in t. It then shows the
		/// elapsed milliseconds.
		/// </summary>
		private void InterpolateTest()
		{
			Arc2d arc = Arc2d.CreateCRAA(Point2d.Origo, 100, 0, Math.PI / 2, Direction.Counterclockwise);
			CadAPI.AddArc(arc, CadColor.Foreground);
			Vector3d d1 = new Vector3d(0, 1, -5);
			Vector3d d2 = new Vector3d(0, 5, 5);

			Stopwatch watch = Stopwatch.StartNew();
			for (double t = 0; t < 1.00001; t += 0.1)
			{
				Vector3d dir = arc.InterpolateVectors(d1, d2, t);
				dir.Length *= 4;
				Point2d pt = arc.Eval(t);
				CadAPI.AddLine(new Line2d(pt.x, pt.y, pt.x + dir.x, pt.y + dir.y), CadColor.Red);
			}
			MessageBox.Show(watch.ElapsedMilliseconds + "");
		}

		/// <summary>
		/// The step is the inverse of the sweep in degrees, so a 90° arc is sampled at t steps of
		/// 1/90, about one sample per degree. A and B are blended linearly. Each tool direction is
		/// scaled by 3/|z| so its z size becomes 3 before its x-y part is drawn, and a z of zero
		/// makes that scale infinite. The arc and the lines are both shifted by (dx, dy).
		/// </summary>
		public void ErrorDemo(Arc2d arc, HeadKinematic ki, double astart, double bstart, double aend, double bend, int color, double dx, double dy, bool oddcolor)
		{
			double avgr = 1 / (arc.SweepAngle * (180 / Math.PI));
			for (double t = 0; t < 1.00001; t += avgr)
			{
				double a = (astart + ((aend - astart) * t));
				double b = (bstart + ((bend - bstart) * t));
				Vector3d dir = ki.GetToolDir(a, b);
				dir.Length *= Math.Abs(3 / dir.z);
				Point2d pt = arc.Eval(t);
				pt.x += dx;
				pt.y += dy;
				CadAPI.AddLine(new Line2d(pt.x, pt.y, pt.x + dir.x, pt.y + dir.y), color);
			}
			Arc2d c = new Arc2d(arc);
			c.Translate(dx, dy);
			CadAPI.AddArc(c, oddcolor ? CadColor.Blue : CadColor.Foreground);
		}
		/// <summary>
		/// With only one neighbour, returns a vector of length signedDist at 90° clockwise from
		/// that arc's tangent. Otherwise both arcs are offset and intersected as full circles or
		/// lines, and the result is the vector from a1.End to the meeting point. No meeting point
		/// returns null.
		/// </summary>
		private Vector2d GetOffsetBisector(Arc2d a1, Arc2d a2, double signedDist)
		{
			if (a1 == null)
			{
				if (a2 == null)
				{
					return null;
				}

				return Vector2d.CreateFromAngleAndLength(a2.StartTangent - Math.PI / 2, signedDist);
			}
			if (a2 == null)
			{
				return Vector2d.CreateFromAngleAndLength(a1.EndTangent - Math.PI / 2, signedDist);
			}
			var a1s = a1.Offset(signedDist);
			var a2s = a2.Offset(signedDist);

			var meetings = Intersect2d.ArcArcInfiniteInfinite(a1s, a2s);
			if (meetings.Count == 0)
			{
				return null;
			}
			Point2d nextEnd;
			if (meetings.Count == 1)
			{
				nextEnd = meetings[0];
			}
			else
			{
				//Use the point that is closest to where it came from
				if (a1.End.SquaredDistance(meetings[0]) < a1.End.SquaredDistance(meetings[1]))
				{
					nextEnd = meetings[0];
				}
				else
				{
					nextEnd = meetings[1];
				}
			}
			return nextEnd - (a1.End);
		}

		/// <summary>
		/// A corner counts as inner when the turn from a1's end tangent to a2's start tangent has
		/// the opposite sign to the offset. A missing arc is never inner.
		/// </summary>
		private bool IsInnerCorner(Arc2d a1, Arc2d a2, double ofs)
		{
			if (a1 == null || a2 == null) return false;
			Vector2d tot = Vector2d.CreateFromAngle(a1.EndTangent);
			Vector2d tos = Vector2d.CreateFromAngle(a2.StartTangent);
			return tot.DifferentialAngle(tos) * ofs < 0;
		}

		/// <summary>
		/// Builds the arc from curArc's offset end to nextArc's offset start, tangent to curArc's
		/// end, and reports its direction; the return value is true on every path.
		/// </summary>
		private bool CalcConnectionArcDir(Arc2d curArc, Vector2d v1, Arc2d nextArc, Vector2d v2, out Direction dir)
		{
			Arc2d a = Arc2d.CreateSED(curArc.End + v1, nextArc.Start + v2, curArc.EndTangent);
			dir = a.Direction;
			return true;
		}
		/// <summary>
		/// For each interior node i, fits one arc over segments i-1 and i. When its largest
		/// deviation reaches tol, i is recorded and the fit arc and the pair are drawn in color
		/// 3+i.
		/// </summary>
		private List<int> FindCorners(Poly2d ply, double tol)
		{
			List<int> res = new List<int>();
			int nums = ply.NodeCount - 1;
			for (int i = 1; i < nums; i++)
			{
				Poly2d subply = new Poly2d();
				subply.Add(ply.Arc(i - 1));
				subply.Add(ply.Arc(i));
				double bulge;
				double error;
				GetBestFitBulge(subply, out bulge, out error);
				if (error >= tol)
				{
					Arc2d arc = new Arc2d(subply.Start, subply.End, bulge);
					CadAPI.AddArc(arc, 3 + i);
					res.Add(i);
					CadAPI.AddPoly(subply, 3 + i);
				}
			}
			return res;
		}
		/// <summary>
		/// FindStartLimits yields (bulge+1, bulge-1) for the three-point arc, so the search starts
		/// at bulge-1 with an initial step of bulge+1. The error returned is the largest deviation
		/// at the bulge the search found.
		/// </summary>
		public bool GetBestFitBulge(Poly2d ply, out double bestBulge, out double error)
		{
			double start, end;
			FindStartLimits(ply, out start, out end);
			bool foundMin = Calc.FindMin(
				new NumericFunctionDelegate(delegate (double bulge, object userdata)
				{
					return GetError(ply, bulge);
				}),
				null, /* userdata */
				0.001, /* Error */
				100, /* Max iters */
				end,  /* Start val */
				start,  /* Start step */
				out bestBulge
			);
			error = GetError(ply, bestBulge);
			return true;
		}
		/// <summary>
		/// The candidate arc spans the poly's start to its end with the given bulge. The error is
		/// the largest distance from any segment's farthest point to that arc.
		/// </summary>
		private double GetError(Poly2d ply, double bulge)
		{
			Arc2d arc = new Arc2d(ply.Start, ply.End, bulge);
			double maxdist = 0;
			foreach (Arc2d a in ply)
			{
				Point2d major;
				Point2d minor;
				MaxErrorPoints(arc, a, out major, out minor);
				double dist = major.Distance(minor);
				if (dist > maxdist) maxdist = dist;
			}
			return maxdist;
		}
		/// <summary>
		/// Both limits come from the arc through start, the point at parameter 0.5 and end, and lie
		/// one bulge unit either side of it.
		/// </summary>
		private void FindStartLimits(Poly2d ply, out double maxBulge, out double minBulge)
		{
			Point2d midpoint = ply.Eval(0.5);
			Arc2d arc = Arc2d.Create3p(ply.Start, midpoint, ply.End);
			maxBulge = arc.Bulge + 1;
			minBulge = arc.Bulge - 1;
		}
		/// <summary>
		/// Two searches over the minor arc parameter maximise the distance to the major arc by
		/// minimising its negative. One starts at 0 with step 0.5 and the other at 0.5 with step 1.
		/// The sample farther from its closest point on major is returned together with that
		/// closest point.
		/// </summary>
		public static void MaxErrorPoints(Arc2d major, Arc2d minor, out Point2d majorpt, out Point2d minorpt)
		{
			double dummy1, dummy2;
			Calc.FindMin(delegate (double a, object d)
			{
				Point2d pt = minor.Eval(a);
				return (-major.Distance(pt));
			},
				null,
				0.001,
				100,  // iters
				0,               // start
				0.5,               // step
				out dummy1
			);
			Calc.FindMin(delegate (double b, object d)
			{
				Point2d pt = minor.Eval(b);
				return (-major.Distance(pt));
			},
				null,
				0.001,
				100,  // iters
				0.5,               // start
				1,               // step
				out dummy2
			);
			Point2d p1 = minor.Eval(dummy1);
			Point2d o1 = major.ClosestPoint(p1);
			Point2d p2 = minor.Eval(dummy2);
			Point2d o2 = major.ClosestPoint(p2);
			if (p1.SquaredDistance(o1) > p2.SquaredDistance(o2))
			{
				minorpt = p1;
				majorpt = o1;
			}
			else
			{
				minorpt = p2;
				majorpt = o2;
			}
		}
		/// <summary>
		/// While the cursor moves, a minor arc is drawn from it: chord 25 at 1.57 rad, bulge 0.9.
		/// The red line joins the max-error points, and the major arc is swollen by their distance.
		/// On OK the last tracked shapes are added. The poly from the last tracking callback is
		/// returned, or null if the callback never ran.
		/// </summary>
		static Poly2d TestMaxArcError()
		{
			const int PEN1 = CadColor.Foreground, PEN4 = CadColor.Red;

			Arc2d major, minor;
			major = new Arc2d(100, 100, 200, 300, 0.75);
			minor = null;
			Poly2d ply = null;
			Line2d lin = null;
			Point2d p1;
			InputResult res = CoreAPI.GetPoint(out p1, null, "Select center of small arc", delegate (XORDrawer s)
			{
				Turtle.Painter w = s.GetPainter();
				w.DrawArcT(major.X1, major.Y1, major.X2, major.Y2, major.Bulge);
				Point2d p2 = s.TrackingPoint;
				minor = new Arc2d(p2, p2.Polar(1.57, 25), 0.9);
				w.DrawArcT(minor.X1, minor.Y1, minor.X2, minor.Y2, minor.Bulge);
				Point2d t1;
				Point2d t2;
				MaxErrorPoints(major, minor, out t1, out t2);
				w.Color = (int)ColorData.Red;
				lin = new Line2d(t1, t2);
				w.DrawLineT(t1.X, t1.Y, t2.X, t2.Y);
				double dist = t1.Distance(t2);
				ply = major.ToPoly().Swell(dist);
				w.Color = (int)ColorData.Yellow;
				s.DrawWorldPoly(ply);
				w.DrawCircleT(major.Start.x, major.Start.y, dist);
				w.DrawCircleT(major.End.x, major.End.y, dist);
			}, null, GetPointFlags.SetLastPoint);
			if (res == InputResult.OK)
			{
				CadAPI.AddArc(major, PEN1);
				CadAPI.AddArc(minor, PEN4);
				CadAPI.AddPoly(ply, PEN1);
				CadAPI.AddLine(lin, PEN4);
			}
			return ply;
		}

		/// <summary>
		/// A segment stored with its own end points plus the offset vector at each end; a null
		/// Center means the segment is straight.
		/// </summary>
		public class OffsetSegment
		{
			public Point2d Start;
			public Point2d End;
			public Point2d Center;
			public Vector2d StartDir;
			public Vector2d EndDir;
			public Direction Direction;
			private bool isConnectionArc;
			public OffsetSegment(Point2d center, Point2d start, Point2d end, Vector2d startdir, Vector2d enddir, Direction arcdir, bool isConnectionArc)
			{
				Start = start;
				Center = center;
				End = end;
				StartDir = startdir;
				EndDir = enddir;
				this.Direction = arcdir;
				this.isConnectionArc = isConnectionArc;
			}
			/// <summary>
			/// The offset chord is compared with the original chord, and a dot product ≤ 0 means
			/// the offset has collapsed or reversed. Connection arcs never report vanishing.
			/// </summary>
			public bool IsVanishing
			{
				get
				{
					if (isConnectionArc)
					{
						return false;
					}

					Line2d l1 = new Line2d(Start, End);
					Line2d l2 = new Line2d(Start + StartDir, End + EndDir);

					return ((l1.End - l1.Start).DotProduct(l2.End - l2.Start) <= 0);
				}
			}
			/// <summary>
			/// An arc keeps its centre and stored direction between the two offset end points; a
			/// straight segment becomes a bulge-0 segment between them.
			/// </summary>
			public Arc2d GetOffsetSeg()
			{
				if (Center != null)
				{
					return Arc2d.CreateCSE(Center, Start + StartDir, End + EndDir, Direction);
				}
				else
				{
					return new Arc2d(Start + StartDir, End + EndDir, 0);
				}
			}
		}
	}
}
