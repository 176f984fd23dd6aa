/*
 * Models a two-axis rotating head whose tool direction is -Z turned about a major and a minor axis
 * by angles A and B. GetMotorAngles inverts this: it intersects two cones around the axes with the
 * unit sphere and gets zero, one or two (A, B) pairs. DivideLine and DivideArc split a 2D segment
 * wherever linearly interpolated motor angles turn the tool too far from the interpolated tool
 * direction. They report the split points, and finally the end point, through the callback in path
 * order. ComputeOptimalPath lists the turn-equivalent angle pairs allowed by the limits and links
 * them in a graph with motor-travel costs. Dijkstra then picks the cheapest chain from a start
 * node to a sink node.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2
{
    public class HeadKinematic
    {
        /// <summary>
        /// Both axes are unit vectors after construction.
        /// </summary>
        Vector3d majoraxis;
        Vector3d minoraxis;
        double minA; 
        double maxA; 
        /// <summary>
        /// Angle limits in radians. They are only applied when enumerating candidates in
        /// ComputeOptimalPath; GetMotorAngles and the division methods ignore them.
        /// </summary>
        double minB;
        double maxB;

        /// <summary>
        /// Deepest level reached by the last DivideLine or DivideArc call; each of those calls
        /// resets it.
        /// </summary>
        int recursionDepthReached = 0;


        /// <param name="headMajorAxis">e.g 0.906313014809752, 0, 0.4226182617406994</param>
        /// <param name="headMinorAxis">e.g 0, -1, 0</param>
        public HeadKinematic(Vector3d headMajorAxis, Vector3d headMinorAxis, double minA,double maxA,double minB,double maxB)
        {
            // Throws if either axis cannot be normalized. The limits are stored as given, without
            // checking that min <= max.
            if (!headMajorAxis.TryGetNormalized(out majoraxis) || !headMinorAxis.TryGetNormalized(out minoraxis))
            {
                throw new Exception("Bad HeadKinematic axis");
            }
            this.minA = minA;
            this.maxA = maxA;
            this.minB = minB;
            this.maxB = maxB;
        }

        /// <summary>
        /// Returns the angles flat as A, B, A, B. v lies at the target's angle from the major axis
        /// and at -Z's angle from the minor axis. So rotB turns -Z about the minor axis onto v, and
        /// rotA then turns v about the major axis onto the target.
        /// </summary>
        public bool GetMotorAngles(Vector3d _tooltarget, out double[] abab)
        {
            // Find solutions
            List<double> vectorAngles = new List<double>();

            // Copies before normalizing, so the caller's vector is not changed.
            Vector3d tooltarget = new Vector3d(_tooltarget);
            tooltarget.Normalize();

            Vector3d Zstart = new Vector3d(0, 0, -1);

            // determine the angle between majoraxis and the tooltarget. This angle should be the same as the angle when zaxis is rotated about majoraxis
            double angleMajorAxisToToolTarget = majoraxis.Angle(tooltarget);
            double angleMinorAxisOfCutter = minoraxis.Angle(Zstart);

            // Zero, one or two vectors, giving arrays of length 0, 2 or 4.
            List<Vector3d> vectorsOnCone = FindVectorsWithAnglesTo(majoraxis, angleMajorAxisToToolTarget, minoraxis, angleMinorAxisOfCutter);

            foreach (Vector3d v in vectorsOnCone)
            {
                Vector3d rotator = new Vector3d(Zstart);
                double rotB = 0;
                double rotA = 0;
                if (!RotationToBecome(minoraxis, Zstart, v, out rotB))
                {
                    throw new Exception("Rotation math majoraxis failed");
                }
                rotator = v;
                if (!RotationToBecome(majoraxis, rotator, tooltarget, out rotA))
                {
                    throw new Exception("Rotation math minoraxis failed");
                }
                vectorAngles.Add(rotA);
                vectorAngles.Add(rotB);
            }

            // Returns false when the cones do not meet, so there is no reachable pair.
            abab = vectorAngles.ToArray();
            return abab.Length > 0;
        }

        /// <summary>
        /// Projects both vectors onto the plane through the origin normal to rotaxis, then measures
        /// the angle between the projections about that axis.
        /// </summary>
        private bool RotationToBecome(Vector3d rotaxis, Vector3d torotate, Vector3d tobecome, out double rot)
        {

            Plane3d rotplane = new Plane3d(Point3d.Origo, rotaxis);

            Vector3d rotatedved = rotplane.ClosestPoint(torotate.ToPoint()).ToVector();
            Vector3d rotating = rotplane.ClosestPoint(tobecome.ToPoint()).ToVector();

            // A vector along the axis is unchanged by any rotation about it, so the result is 0
            // and the method still returns true.
            if (rotatedved.SquaredLength < 1e-12 || rotating.SquaredLength < 1e-12)
            {
                rot = 0;
                return true;
            }

            rot = rotatedved.DiffrentialAngle(rotating, rotaxis);

            return true;
        }

        /// <summary>
        /// Finds unit vectors u with u·v1 = cos(angle1) and u·v2 = cos(angle2), assuming unit v1
        /// and v2. Each condition is a plane, and the planes meet in a line that is cut with the
        /// unit sphere. For example, v1 = Z and v2 = X with both angles at 90 degrees give the Y
        /// axis line, and the roots yield +Y and -Y.
        /// </summary>
        static List<Vector3d> FindVectorsWithAnglesTo(Vector3d v1, double angle1, Vector3d v2, double angle2)
        {
            List<Vector3d> solutions = new List<Vector3d>();


            double d1 = Math.Cos(angle1);
            double d2 = Math.Cos(angle2);

            // translate the two planes so they pass throught the points at (v1 * cos(angle1), v2 * cos(angle2)

            Plane3d plane1 = new Plane3d(Point3d.Origo + (v1 * d1), v1);
            Plane3d plane2 = new Plane3d(Point3d.Origo + (v2 * d2), v2);

            // Find the line of intersections of the two planes
            Line3d intersectionLine;
            // Parallel planes give no line, so there are no solutions.
            if (!Intersect3d.PlanePlane(plane1, plane2, out intersectionLine, 1e-06))
            {
                return solutions;
            }

            // Solve m such that a^2*m^2 + b^2*m^2 + c^2*m^2 = 1, so m is normalized vector created from intersection line
            double di_x = (intersectionLine.End.x - intersectionLine.Start.x);
            double di_y = (intersectionLine.End.y - intersectionLine.Start.y);
            double di_z = (intersectionLine.End.z - intersectionLine.Start.z);

            double pi_x = intersectionLine.Start.x;
            double pi_y = intersectionLine.Start.y;
            double pi_z = intersectionLine.Start.z;

            // These coefficients expand |P + tD|² = 1, where P is the line start and D the line
            // direction, so a = |D|², b = 2P·D and c = |P|² - 1.
            double a = (di_x * di_x) + (di_y * di_y) + (di_z * di_z);

            double b = 2 * pi_x * di_x + 2 * pi_y * di_y + 2 * pi_z * di_z;

            double c = pi_x * pi_x + pi_y * pi_y + pi_z * pi_z - 1;

            List<double> roots = new List<double>();
            // A double root within 0.001 may come back as one root, which gives a single solution.
            Calc.SolveQuadric(a, b, c, roots, 0.001);

            foreach (double d in roots)
            {
                Vector3d eval = intersectionLine.Eval(d).ToVector();
                eval.Normalize();
                solutions.Add(eval);
            }
            return solutions;
        }

        /// <summary>
        /// Combines the rotation about majoraxis by a with the rotation about minoraxis by b, in
        /// the same multiplication order as GetToolDir.
        /// </summary>
        public Matrix3d GetToolRotationMatrix(double a, double b)
        {
            Matrix3d major = Matrix3d.Rotate(Point3d.Origo, majoraxis, a);
            Matrix3d minor = Matrix3d.Rotate(Point3d.Origo, minoraxis, b);

            return minor * major;
        }


        /// <summary>
        /// Tool direction for motor angles (a, b): -Z transformed by the rotation about minoraxis
        /// by b combined with the rotation about majoraxis by a.
        /// </summary>
        public Vector3d GetToolDir(double a, double b)
        {
            Matrix3d Xm = DALVEREX.Genamo.Matrix3d.Rotate(DALVEREX.Genamo.Point3d.Origo, minoraxis, b);
            Matrix3d Zm = DALVEREX.Genamo.Matrix3d.Rotate(DALVEREX.Genamo.Point3d.Origo, majoraxis, a);
            Vector3d Z = -Vector3d.ZAxis;
            Z.Transform(Xm * Zm);
            return Z;
        }

        /// <summary>
        /// The start point is not reported. The recursion reports interior split points in order,
        /// and the end point comes last.
        /// </summary>
        public void DivideLine(Line2d line, double astart, double bstart, double aend, double bend, double maxAngularError, HeadKinematicDivisionCallback callback)
        {
            Vector3d startToolDir = GetToolDir(astart, bstart);
            Vector3d endToolDir = GetToolDir(aend, bend);
            recursionDepthReached = 0;
            RecursiveDivideLine(line, astart, bstart, startToolDir, aend, bend, endToolDir, maxAngularError, 0, callback);
            // The end point is always reported, even when no split was needed.
            callback(line.End, aend, bend);
        }


        /// <summary>
        /// Arc version of DivideLine. The expected tool direction follows the arc's own vector
        /// interpolation rather than a straight blend.
        /// </summary>
        public void DivideArc(Arc2d arc, double astart, double bstart, double aend, double bend, double maxAngularError, HeadKinematicDivisionCallback callback)
        {
            Vector3d startToolDir = GetToolDir(astart, bstart);
            Vector3d endToolDir = GetToolDir(aend, bend);
            recursionDepthReached = 0;
            RecursiveDivideArc(arc, astart, bstart, startToolDir, aend, bend, endToolDir, maxAngularError, 0, callback);
            callback(arc.End, aend, bend);
        }

        /// <summary>
        /// Splits at the worst t, solves the motor angles for the ideal direction there, and
        /// recurses on both halves with the new angles. Levels 0 to 10 may split, so at most 2047
        /// interior points are reported.
        /// </summary>
        private void RecursiveDivideLine(Line2d line, double astart, double bstart, Vector3d startDir, double aend, double bend, Vector3d endDir, double maxAngularError, int recursionDepth, HeadKinematicDivisionCallback callback)
        {
            if (recursionDepth > 10)
                return;
            recursionDepthReached = Math.Max(recursionDepthReached, recursionDepth);
            double worstCaseIndex;
            // Searches t from 0 to 1 for the largest angle between the head's direction at
            // linearly mapped A and B and the interpolated target direction.
            if (Calc.FindMax((double t, object usrdat) =>
            {
                double ha = Calc.Map(t, 0, 1, astart, aend);
                double hb = Calc.Map(t, 0, 1, bstart, bend);
                Vector3d normal = GetToolDir(ha, hb);
                Vector3d target = startDir.Interpolate(endDir, t);
                return normal.Angle(target);
            }, null, 0.001, 1000, 0.0, 1.0, out worstCaseIndex) > maxAngularError)
            {
                double maxa, maxb;
                Vector3d intDir = startDir.Interpolate(endDir, worstCaseIndex);
                // Stops splitting this span if no motor solution exists for the ideal direction.
                if (!FigureABForOptimalTool(Calc.Map(worstCaseIndex, 0, 1, astart, aend), Calc.Map(worstCaseIndex, 0, 1, bstart, bend), intDir, out maxa, out maxb))
                    return;
                Point2d middle = line.Eval(worstCaseIndex);
                // The left half, the middle point and the right half run in this order, which
                // keeps the callback's points in path order.
                RecursiveDivideLine(new Line2d(line.Start, middle), astart, bstart, startDir, maxa, maxb, intDir, maxAngularError, recursionDepth + 1, callback);
                callback(middle, maxa, maxb);
                RecursiveDivideLine(new Line2d(middle, line.End), maxa, maxb, intDir, aend, bend, endDir, maxAngularError, recursionDepth + 1, callback);
            }
        }


        /// <summary>
        /// Same as RecursiveDivideLine, but each half is rebuilt as an arc with the original centre
        /// and direction.
        /// </summary>
        private void RecursiveDivideArc(Arc2d arc, double startA, double startB, Vector3d startDir, double endA, double endB, Vector3d endDir, double maxAngularError, int recursionDepth, HeadKinematicDivisionCallback callback)
        {
            recursionDepthReached = Math.Max(recursionDepthReached, recursionDepth);
            if (recursionDepth > 10)
                return;
            double worstCaseIndex;
            if (Calc.FindMax((double t, object usrdat) =>
            {
                double ha = Calc.Map(t, 0, 1, startA, endA);
                double hb = Calc.Map(t, 0, 1, startB, endB);
                Vector3d normal = GetToolDir(ha, hb);
                Vector3d target = arc.InterpolateVectors(startDir, endDir, t, false, false);
                return normal.Angle(target);
            }, null, 0.001, 1000, 0.0, 1.0, out worstCaseIndex) > maxAngularError)
            {
                double maxa, maxb;
                Vector3d intDir = arc.InterpolateVectors(startDir, endDir, worstCaseIndex, false, false);
                if (!FigureABForOptimalTool(Calc.Map(worstCaseIndex, 0, 1, startA, endA), Calc.Map(worstCaseIndex, 0, 1, startB, endB), intDir, out maxa, out maxb))
                    return;
                Point2d middle = arc.Eval(worstCaseIndex);
                Point2d arcCenter = arc.Center;
                RecursiveDivideArc(Arc2d.CreateCSE(arcCenter, arc.Start, middle, arc.Direction), startA, startB, startDir, maxa, maxb, intDir, maxAngularError, recursionDepth + 1, callback);
                callback(middle, maxa, maxb);
                RecursiveDivideArc(Arc2d.CreateCSE(arcCenter, middle, arc.End, arc.Direction), maxa, maxb, intDir, endA, endB, endDir, maxAngularError, recursionDepth + 1, callback);
            }
        }

        /// <summary>
        /// Picks the motor-angle pair for optimalTool that lies closest to the interpolated (A, B).
        /// With one solution that pair is used as is.
        /// </summary>
        private bool FigureABForOptimalTool(double interpolateda, double interpolatedb, Vector3d optimalTool, out double mida, out double midb)
        {
            mida = midb = 0;
            double[] ma;
            if (!GetMotorAngles(optimalTool, out ma))
                return false;
            if (ma.Length == 0)
                return false;
            if (ma.Length == 2)
            {
                mida = ma[0];
                midb = ma[1];
            }
            else
            {
                // Each angle is first moved by whole turns next to its interpolated value, then
                // the pairs are compared by squared distance. For example, with a target of (0.1,
                // 0.2), solutions (6.3, 0.2) and (-1, 1) become (0.017, 0.2) at about 0.007 and
                // (-1, 1) at 1.85, so the first pair wins.
                double[] mdb = new double[2];
                FixClosestAngle(ref ma[0], interpolateda);
                FixClosestAngle(ref ma[1], interpolatedb);
                FixClosestAngle(ref ma[2], interpolateda);
                FixClosestAngle(ref ma[3], interpolatedb);
                for (int i = 0; i < ma.Length; i += 2)
                {
                    double da = ma[i];
                    double db = ma[i + 1];
                    double dif1 = Math.Abs(da - interpolateda);
                    double dif2 = Math.Abs(db - interpolatedb);
                    mdb[i >> 1] = dif1 * dif1 + dif2 * dif2;
                }
                if (mdb[0] < mdb[1])
                {
                    mida = ma[0];
                    midb = ma[1];
                }
                else
                {
                    mida = ma[2];
                    midb = ma[3];
                }
            }
            return true;
        }

        /// <summary>
        /// Shifts v by whole turns to the equivalent nearest closeto. For example, v = 6.0 with
        /// closeto = 0 becomes about -0.283.
        /// </summary>
        private void FixClosestAngle(ref double v, double closeto)
        {
            while (Math.Abs(v + Deg360 - closeto) < Math.Abs(v - closeto))
                v += Deg360;
            while (Math.Abs(v - Deg360 - closeto) < Math.Abs(v - closeto))
                v -= Deg360;
        }

        /// <summary>
        /// Tests a and a ± one turn against the range after ordering its ends.
        /// </summary>
        private bool IsAngleInRange(double a, double astart, double aend)
        {
            if (astart > aend)
                Calc.Swap(ref astart, ref aend);
            if (a >= astart && a <= aend)
                return true;
            a += Deg360;
            if (a >= astart && a <= aend)
                return true;
            a -= 2 * Deg360;
            if (a >= astart && a <= aend)
                return true;
            return false;
        }

        /// <summary>
        /// Draws into the CAD drawing a quarter arc of radius 100 with red tool-direction lines and
        /// green tangent lines at eleven parameters from 0 to 1. Each pair is labelled with the
        /// angle between them in degrees.
        /// </summary>
        public void Test()
        {
            Arc2d arc = Arc2d.CreateCRAA(Point2d.Origo, 100, 0, Math.PI / 2, Direction.Forward);
            for (double i = 0; i < 1.00001; i += 0.1)
            {
                Vector3d toolDir = arc.InterpolateVectors(new Vector3d(0, 1, -5), new Vector3d(0, 1, -5), i, false, false);
                Point2d p = arc.Eval(i);
                toolDir.Length *= 20;
                Line2d l = new Line2d(p, p + new Vector2d(toolDir.x, toolDir.y));
                DALVEREX.DORROTRA.CAD.CadAPI.AddLine(l, DALVEREX.DORROTRA.CadColor.Red);
                Vector2d tang = Vector2d.CreateFromAngleAndLength(arc.Tangent(p), 10);
                Line2d tl = new Line2d(p, p + tang);
                DALVEREX.DORROTRA.CAD.CadAPI.AddLine(tl, DALVEREX.DORROTRA.CadColor.Green);
                Point2d pp = new Line2d(l.MidPoint, tl.MidPoint).MidPoint;
                DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> text = DALVEREX.DORROTRA.CAD.CadAPI.AddText(DALVEREX.DORROTRA.Format.RealToString((tang.SmallestAngle(new Vector2d(toolDir.x, toolDir.y)) * (180 / Math.PI)), 2, true) + " deg", pp, 1.5, DALVEREX.DORROTRA.CadColor.Green);
                ((DALVEREX.DORROTRA.CAD.EntityText)text.Data).XJustify = DALVEREX.DORROTRA.CAD.TextJustify.Center;
                ((DALVEREX.DORROTRA.CAD.EntityText)text.Data).YJustify = DALVEREX.DORROTRA.CAD.TextJustify.Center;
            }
            DALVEREX.DORROTRA.CAD.CadAPI.AddArc(arc, DALVEREX.DORROTRA.CadColor.Yellow);
        }

        /// <summary>
        /// Static field initializers run in textual order, so these must stay above IHEAD and
        /// TOPS45, which read them.
        /// </summary>
        static double Deg60 = 1.047197551196597611;
        static double Deg360 = 6.283185307179586231996;
        /// <summary>
        /// Limits of plus or minus 60 degrees on both motors.
        /// </summary>
        public static HeadKinematic IHEAD = new HeadKinematic(new Vector3d(0.90631, 0, 0.4226183), new Vector3d(0, -1, 0), -Deg60, Deg60, -Deg60, Deg60);
        /// <summary>
        /// A may turn two full turns each way and B one full turn each way.
        /// </summary>
        public static HeadKinematic TOPS45 = new HeadKinematic(new Vector3d(0, 0, -1), new Vector3d(-0.707, 0, -0.707), -Deg360 * 2, Deg360 * 2, -Deg360, Deg360);


        /// <summary>
        /// A start node links at cost 1 to every allowed pair for node 0. Each later node's
        /// candidates are added and linked from node 0's pairs by motor travel. The last computed
        /// candidate list then links at cost 1 to a sink node.
        /// </summary>
        public List<MotorAngles> ComputeOptimalPath(PartPoly cutpol)
        {
            Dijkstra dij = new Dijkstra();
            MotorAngles st = new MotorAngles(0, 0);
            dij.Add(st);

            // Empty when node 0's direction has no solution within the limits. The candidate list
            // then stays null and the method returns null.
            List<MotorAngles> firstSolutions = FindAllPossibleMotorangles(cutpol[0].ToolDir);
            foreach (MotorAngles ma in firstSolutions)
            {
                dij.Add(ma);
                dij.Connect(st, ma, 1);
            }

            List<MotorAngles> potentialMotorAnglesForNextPoint = null;
            for (int i = 1; i < cutpol.NodeCount; i++)
            {
                foreach (MotorAngles nma in firstSolutions)
                {
                    potentialMotorAnglesForNextPoint = GetPotentialMotorAnglesForNextPoint(nma, cutpol[i].ToolDir);
                    foreach (MotorAngles ma in potentialMotorAnglesForNextPoint)
                    {
                        dij.Add(ma);
                        // The step costs the motors' travel, so the shortest path moves them least.
                        dij.Connect(nma, ma, Math.Abs(ma.A - nma.A) + Math.Abs(ma.B - nma.B));
                    }
                }
            }
            // Null here also covers a polygon with a single node, because the loop never runs.
            if (potentialMotorAnglesForNextPoint != null)
            {
                MotorAngles sp = new MotorAngles(0, 0);
                dij.Add(sp);

                foreach (MotorAngles ma in potentialMotorAnglesForNextPoint)
                {
                    dij.Connect(ma, sp, 1);
                }

                dij.FindShortestPath(st, sp);
                List<MotorAngles> sol = new List<MotorAngles>();

                // Follows Previous back from the sink, which Dijkstra set, and collects nodes
                // until the start is reached.
                MotorAngles n = sp.Previous as MotorAngles;
                while (n != null)
                {
                    if (n == st) break;
                    sol.Add(n);
                    n = n.Previous as MotorAngles;
                }
                // If the chain ends before the start node, the sink was not reached. A message box
                // is shown and an exception thrown.
                if (n != st)
                {
                    System.Windows.Forms.MessageBox.Show("Failed to generate magle path");
                    throw new Exception("Failed to generate optimal motor kinematic path");
                }
                sol.Reverse();
                return sol;
            }
            return null;
        }

        /// <summary>
        /// Returns up to two candidates per solution, allowing the turn below and the turn above
        /// for each motor. For example, a previous A of 0.5 and a raw 7.0 wrap to -5.566 and give
        /// candidates -5.566 and 0.717, each kept only if inside the limits.
        /// </summary>
        List<MotorAngles> GetPotentialMotorAnglesForNextPoint(MotorAngles prevAngles, Vector3d nextDir)
        {
            List<MotorAngles> alMotorAngles = new List<MotorAngles>();
            if (GetMotorAngles(nextDir, out double[] newAngles))
            {
                for (int n = 0; n < newAngles.Length; n += 2)
                {
                    double d1 = newAngles[n];
                    double d2 = newAngles[n + 1];
                    // A and B are each wrapped against their previous value, which leaves each just
                    // at or below it.
                    while (d1 < prevAngles.A)
                        d1 += Deg360;
                    while (d1 > prevAngles.A)
                        d1 -= Deg360;
                    while (d2 < prevAngles.B)
                        d2 += Deg360;
                    while (d2 > prevAngles.B)
                        d2 -= Deg360;

                    // Checks the four combinations of each angle and its next turn up against all
                    // four limits.
                    if (d1 >= minA && d1 <= maxA && d2 >= minB && d2 <= maxB)
                        alMotorAngles.Add(new MotorAngles(d1, d2));
                    if (d1 + Deg360 >= minA && d1 + Deg360 <= maxA && d2 >= minB && d2 <= maxB)
                        alMotorAngles.Add(new MotorAngles(d1 + Deg360, d2));
                    if (d1 + Deg360 >= minA && d1 + Deg360 <= maxA && d2 + Deg360 >= minB && d2 + Deg360 <= maxB)
                        alMotorAngles.Add(new MotorAngles(d1 + Deg360, d2 + Deg360));
                    if (d1 >= minA && d1 <= maxA && d2 + Deg360 >= minB && d2 + Deg360 <= maxB)
                        alMotorAngles.Add(new MotorAngles(d1, d2 + Deg360));
                }
            }

            return alMotorAngles;
        }

        /// <summary>
        /// Every turn-equivalent (A, B) of each solution that lies within the limits.
        /// </summary>
        List<MotorAngles> FindAllPossibleMotorangles(Vector3d dir)
        {
            List<MotorAngles> alMotorAngles = new List<MotorAngles>();

            if (GetMotorAngles(dir, out double[] newAngles))
            {
                for (int n = 0; n < newAngles.Length; n += 2)
                {
                    double d1 = newAngles[n];
                    double d2 = newAngles[n + 1];
                    // Moves each angle by whole turns to just above its minimum, then lists
                    // every turn-equivalent that stays below the maximum.
                    while (d1 - Deg360 > minA)
                        d1 -= Deg360;
                    while (d2 - Deg360 > minB)
                        d2 -= Deg360;
                    while (d1 < minA)
                        d1 += Deg360;
                    while (d2 < minB)
                        d2 += Deg360;
                    // For example, with A limits of plus or minus 12.566 and a raw 1.0, A starts
                    // at -11.566 and yields -11.566, -5.283, 1.0 and 7.283.
                    for (double i1 = d1; i1 < maxA; i1 += Deg360)
                        for (double i2 = d2; i2 < maxB; i2 += Deg360)
                            alMotorAngles.Add(new MotorAngles(i1, i2));
                }
            }

            return alMotorAngles;
        }
    }

    /// <summary>
    /// Dijkstra graph node that holds one motor-angle pair. Previous, inherited from the node type,
    /// links back along the chosen path.
    /// </summary>
    public class MotorAngles : DijkstraNode
    {
        public double A;
        public double B;
        public MotorAngles(double a, double b)
        {
            A = a;
            B = b;
        }

        public override string ToString()
        {
            return "M1=" + DALVEREX.DORROTRA.Format.RealToString(A, 2, true) + " M2=" + DALVEREX.DORROTRA.Format.RealToString(B, 2, true);
        }
    }
}
