/*
 * Replaces a sequence of 3D path points with as few arcs as fit inside a tolerance, using a greedy
 * forward scan. From the current start index, FindLastValid2 first tries the whole remaining
 * range. If that fails, it bisects toward the farthest end index that TryArcFit accepts. TryArcFit
 * checks a three-point arc against Q equality, TacPos, end tangents, sweep, the distance of each
 * point and segment midpoint, and how the per-point CutDir vectors follow the arc. Each fitted
 * point but the last stores that arc's midpoint in ArcPos, or null for a straight span. MergeArcs
 * works in place on such a list and fuses neighbouring arcs where one arc still fits.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;


namespace Cam2d2
{
    public static class ArcFit3d
    {
        /// <summary>
        /// Pairs each polyline point with the Z axis and two fixed values, then fits with tilt and
        /// engagement limits of -1. With those limits CheckToolVector passes every point and the
        /// tilt test in TryArcFit is skipped. Each consecutive pair of fitted points becomes an
        /// Arc3d through the first point's ArcPos.
        /// </summary>
        public static List<Arc3d> Execute(Poly3d pl, double tol)
        {
            List<PrepCut3d.Point3DVec> points = new List<PrepCut3d.Point3DVec>();
            foreach (Point3d p in pl.Points)
            {
                points.Add(new PrepCut3d.Point3DVec(p, Vector3d.ZAxis, 200, 200));
            }
            // algorithm
            List<PrepCut3d.Point3DVec> fitted = Execute(points, tol, -1, -1);
            List<Arc3d> arcs = new List<Arc3d>();
            for (int i = 1; i < fitted.Count; i++)
            {
                arcs.Add(new Arc3d(fitted[i - 1].Position, fitted[i - 1].ArcPos, fitted[i].Position));
            }
            return arcs;
        }

        /// <summary>
        /// Works on the list in place. For each run of three points it tries to replace the two
        /// arcs they start with one arc, as long as both old arc midpoints lie within acc of it.
        /// </summary>
        public static void MergeArcs(List<PrepCut3d.Point3DVec> pts, double acc)
        {
            if (pts.Count < 3)
                return;

            for (int i = 0; i < pts.Count - 2; i++)
            {
                Arc3d a1 = new Arc3d(pts[i].Position, pts[i].ArcPos, pts[i + 1].Position);
                Arc3d a2 = new Arc3d(pts[i + 1].Position, pts[i + 1].ArcPos, pts[i + 2].Position);
                // Pairs whose combined sweep exceeds 270 degrees are never fused.
                if (a1.SweepAngle + a2.SweepAngle > 3 * Math.PI / 2)
                    continue;
                // A point with TacPos set is never removed, so it always stays an arc end.
                if (pts[i].Q == pts[i + 1].Q && !pts[i + 1].TacPos)
                {
                    Arc3d a3 = new Arc3d(a1.StartPoint, a1.EndPoint, a2.EndPoint);
                    if (a3.Distance(a1.MidPoint) <= acc && a3.Distance(a2.MidPoint) <= acc)
                    {
                        pts[i].ArcPos = a3.MidPoint;
                        pts.RemoveAt(i + 1);
                        // Stepping back retries the same i against the new next point. For
                        // example, with four points a merge at i = 0 leaves three, and the loop
                        // runs i = 0 again.
                        i--;
                    }
                    else
                    {
                        // As a fallback, builds an arc from the two outer end points plus a1's
                        // start tangent, then applies the same midpoint test.
                        a3 = new Arc3d(pts[i].Position, pts[i + 2].Position, a1.Tangent(0));
                        if (a3.Distance(a1.MidPoint) <= acc && a3.Distance(a2.MidPoint) <= acc)
                        {
                            pts[i].ArcPos = a3.MidPoint;
                            pts.RemoveAt(i + 1);
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks from index 0 to the last point. Each step emits a copy of the start point carrying
        /// the fitted arc, then jumps to the returned end index. For example, five points that all
        /// fit one arc give two output points.
        /// </summary>
        public static List<PrepCut3d.Point3DVec> Execute(List<PrepCut3d.Point3DVec> pts, double arcTolerance, double tiltTolerance, double engagementTolerance)
        {
            List<PrepCut3d.Point3DVec> fittedPoints = new List<PrepCut3d.Point3DVec>();
            // With fewer than three points, the input list itself is returned rather than a copy.
            if (pts.Count < 3)
                return pts;
            int start = 0;
            int end = 0;
            do
            {
                Arc3d fitArc;
                bool tac;
                try
                {
                    // FindLastValid2 always returns at least start + 1, so the loop advances every
                    // pass and ends exactly at the last index.
                    end = FindLastValid(pts, start, pts.Count - 1, out fitArc, arcTolerance, tiltTolerance, engagementTolerance, out tac);
                }
                catch (Exception)
                {
                    throw;
                }

                PrepCut3d.Point3DVec fittedPoint = new PrepCut3d.Point3DVec(pts[start]);
                fittedPoint.ArcPos = fitArc.Linear ? null : fitArc.MidPoint;
                fittedPoint.TacPos = tac;
                fittedPoints.Add(fittedPoint);
                start = end;
            }
            while (start != pts.Count - 1);
            fittedPoints.Add(new PrepCut3d.Point3DVec(pts[pts.Count - 1]));
            return fittedPoints;
        }


        /// <summary>
        /// Same scan as Execute, but passes -3 for both limits. TryArcFit reads -3 as the
        /// non-tilted case and uses CheckToolVector2 with its fixed angle and length limits.
        /// </summary>
        public static List<PrepCut3d.Point3DVec> Execute2(List<PrepCut3d.Point3DVec> pts, double arcTolerance)
        {
            List<PrepCut3d.Point3DVec> fittedPoints = new List<PrepCut3d.Point3DVec>();
            if (pts.Count < 3)
                return pts;
            int start = 0;
            int end = 0;
            do
            {
                Arc3d fitArc;
                bool tac;
                try
                {
                    end = FindLastValid2(pts, start, pts.Count - 1, out fitArc, arcTolerance, -3, -3, out tac);
                }
                catch (Exception)
                {
                    throw;
                }

                PrepCut3d.Point3DVec fittedPoint = new PrepCut3d.Point3DVec(pts[start]);
                fittedPoint.ArcPos = fitArc.Linear ? null : fitArc.MidPoint;
                fittedPoint.TacPos = tac;
                fittedPoints.Add(fittedPoint);
                start = end;
            }
            while (start != pts.Count - 1);
            fittedPoints.Add(new PrepCut3d.Point3DVec(pts[pts.Count - 1]));
            return fittedPoints;
        }


        /// <summary>
        /// startidx &lt; foundidx &lt;= endidx. set "start" index to the last found point that could be fitternd. set
        /// "end" index to the interval point that couldnt be fitted
        /// </summary>
        private static int FindLastValid(List<PrepCut3d.Point3DVec> pts, int orgStart, int orgEnd, out Arc3d fitarc, double arcTolerance, double tiltTolerance, double engagementTolerance, out bool TacPos)
        {
            return FindLastValid2(pts, orgStart, orgEnd, out fitarc, arcTolerance, tiltTolerance, engagementTolerance, out TacPos);
        }

        /// <summary>
        /// Bisects between orgStart and orgEnd. ret holds the farthest index found to fit, and end
        /// the nearest index found not to fit. For example, with 0..8 where the full range fails: 4
        /// fits, 6 fails, 5 fits, and the next sample is 5 again, so the result is 5.
        /// </summary>
        private static int FindLastValid2(List<PrepCut3d.Point3DVec> pts, int orgStart, int orgEnd, out Arc3d fitarc, double arcTolerance, double tiltTolerance, double engagementTolerance, out bool TacPos)
        {
            TacPos = pts[orgStart].TacPos;
            fitarc = null;
            int ret = orgStart;
            int start = orgStart;
            int end = orgEnd;
            Arc3d attempt;
            if (TryArcFit(pts, start, end, out attempt, arcTolerance, tiltTolerance, engagementTolerance))
            {
                fitarc = attempt;
                return orgEnd;
            }
            while (start < end)
            {
                int samplingpoint = ((start + end) / 2);
                // When start and end are adjacent, the midpoint repeats the last success and the
                // search stops.
                if (samplingpoint == ret)
                    break;
                if (TryArcFit(pts, orgStart, samplingpoint, out attempt, arcTolerance, tiltTolerance, engagementTolerance))
                {
                    fitarc = attempt;
                    ret = samplingpoint;
                    if (samplingpoint == start)
                        break;
                    start = samplingpoint;
                }
                else
                {
                    end = samplingpoint;
                    if (samplingpoint == start)
                        break;
                }
            }
            // Forces progress of at least one point, even when no range was accepted.
            int retfinal = Math.Max((orgStart + 1), ret);
            // This also happens when the next point's Q differs, because TryArcFit rejects any
            // range with unequal end Q values.
            if (fitarc == null)     // if we couldnt fit a single point, it is because starting tangent or ending is tilted
            {
                TacPos = pts[orgStart].TacPos;
                fitarc = new Arc3d(pts[orgStart].Position, pts[retfinal].Position);
            }
            return retfinal;
        }

        /// <summary>
        /// Builds the arc through the start, middle-index and end points and rejects it on the
        /// first failed rule. A span of one segment with equal Q is always accepted as a straight
        /// Arc3d.
        /// </summary>
        private static bool TryArcFit(List<PrepCut3d.Point3DVec> pts, int startidx, int endidx, out Arc3d fitarc, double arctol, double tilttol, double engagetol)
        {
            fitarc = null;
            if (startidx == endidx)
                return false;
            if (pts[startidx].Q != pts[endidx].Q)
                return false;
            if (endidx - startidx == 1)
            {
                fitarc = new Arc3d(pts[startidx].Position, pts[endidx].Position);
                return true;
            }
            int midIdx = (startidx + endidx) >> 1;
            Arc3d att = new Arc3d(pts[startidx].Position, pts[midIdx].Position, pts[endidx].Position);

            // Rejects a curved arc whose ends nearly meet, which would be a near-closed loop. The
            // threshold is max(1e-6, arctol).
            if (att.Length > 1e-9 && (pts[startidx].Position.Distance(pts[endidx].Position) < Math.Max(1e-6, arctol)))
                return false;

            // The limit is 350 degrees of sweep.
            if (att.SweepAngle > 350.0 / 360.0 * Math.PI * 2)
                return false;
            if (tilttol >= 0 && pts[startidx].CutDir.Angle(pts[endidx].CutDir) > tilttol)
                return false;

            // The path's real directions at both ends must lie within 5 degrees of the arc's
            // tangents. The end tangent is negated so both vectors point back along the path from
            // the end.
            if (att.Length > 1e-9)
            {
                Vector3d tangent1 = GetCutDir(pts, startidx, 1);
                Vector3d tangent2 = GetCutDir(pts, endidx, -1);

                Vector3d t1 = att.Tangent(0);
                Vector3d t2 = -att.Tangent(1);
                if (tangent1.Angle(t1) > 5 / 180.0 * Math.PI)
                    return false;
                if (tangent2.Angle(t2) > 5 / 180.0 * Math.PI)
                    return false;
            }



            // TacPos points may only be range ends, never interior points.
            for (int i = startidx + 1; i < endidx; i++)
            {
                if (pts[i].TacPos)
                    return false;
            }
            for (int i = startidx; i < endidx; i++)
            {
                if (pts[startidx].Q != pts[i].Q)
                {
                    return false;
                }
                Line3d l = new Line3d(pts[i].Position, pts[i + 1].Position);
                // The start and mid points define the arc, so they are not tested against it.
                // Checking each segment midpoint also catches chords that bulge away from the arc
                // between points.
                if (i != startidx && i != midIdx && att.Distance(l.Start) > arctol)
                {
                    return false;
                }
                if (att.Distance(l.MidPoint) > arctol)
                {
                    return false;
                }
                // The index fraction stands in for the arc parameter when the arc has zero length.
                // For example, i = 2 in 0..4 gives 0.5.
                var par = (double)(i - startidx) / (double)(endidx - startidx);
                Vector3d vtest = new Vector3d(pts[i].CutDir);
                Vector3d v1 = new Vector3d(pts[startidx].CutDir);
                Vector3d v2 = new Vector3d(pts[endidx].CutDir);
                if (tilttol == -3) // none-tilted
                {
                    if (!CheckToolVector2(l.Start, vtest, att, v1, v2, par, arctol))
                        return false;
                }
                else if (!CheckToolVector(l.Start, vtest, att, v1, v2, tilttol, engagetol, arctol, par))
                    return false;
            }
            fitarc = att;

            return true;
        }

        /// <summary>
        /// Direction from idx toward its neighbour in step's direction. If points coincide, it
        /// steps further until it finds a non-zero vector. If every point tried coincides, the zero
        /// vector is returned.
        /// </summary>
        private static Vector3d GetCutDir(List<PrepCut3d.Point3DVec> pts, int idx, int step)
        {
            Vector3d cutdir = new Vector3d(pts[idx].Position, pts[idx + step].Position);
            if (cutdir.Length > 0.0)
                return cutdir;
            int end = step > 0 ? pts.Count - 1 : 0;
            for (int i = idx + step; i != end; i += step)
            {
                cutdir = new Vector3d(pts[idx].Position, pts[i].Position);
                if (cutdir.Length > 0.0)
                    return cutdir;
            }
            return cutdir;
        }

        /// <summary>
        /// Interpolates the end CutDir vectors at the node's closest arc parameter, then compares
        /// the node's own vector against it. The comparison checks length when engageTolerance
        /// &gt;= 0 and angle when tiltTolerance &gt;= 0. When both checks apply, it also checks the
        /// distance between the two vector tips.
        /// </summary>
        private static bool CheckToolVector(Point3d node, Vector3d nodeVec, Arc3d arc, Vector3d arcStartVec, Vector3d arcEndVec, double tiltTolerance, double engageTolerance, double arctol, double par)
        {
            Point3d cp = arc.ClosestPoint(node);
            double p = arc.Param(cp);
            if (arc.Length < 1e-9)
                p = par;
            Vector3d vec = arc.InterpolateVectors(arcStartVec, arcEndVec, p, true, true);  // should be non linear, since motor path not line
            if (engageTolerance >= 0)
                if (!Calc.Equals(vec.Length, nodeVec.Length, engageTolerance))
                    return false;
            if (tiltTolerance >= 0)
                if (vec.Angle(nodeVec) > tiltTolerance)
                {
                    return false;
                }
            if (engageTolerance >= 0 && tiltTolerance >= 0)
            {
                Point3d vec1 = cp + vec;
                Point3d vec2 = node + nodeVec;
                // The tip distance limit is 1.5 times arctol, made ten times wider when arctol is
                // below 0.001. For example, 0.01 gives 0.015, and 0.0005 gives 0.0075.
                double d = arctol * 1.5;
                if (arctol < 0.001)
                    d *= 10;
                if (vec1.Distance(vec2) > d)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same test as CheckToolVector but with fixed limits: 1 degree of angle, 0.1 of length
        /// difference, and the same tip distance rule.
        /// </summary>
        private static bool CheckToolVector2(Point3d node, Vector3d nodeVec, Arc3d arc, Vector3d arcStartVec, Vector3d arcEndVec, double par, double arctol)
        {
            Point3d cp = arc.ClosestPoint(node);
            double p = arc.Param(cp);
            if (arc.Length < 1e-9)
                p = par;
            Vector3d vec = arc.InterpolateVectors(arcStartVec, arcEndVec, p, true, false);  // should be non linear, since motor path not line
            if (vec.Angle(nodeVec) > Math.PI / 180) // 1 degree
                return false;
            if (!Calc.Equals(vec.Length, nodeVec.Length, 0.1))
                return false;
            Point3d vec1 = cp + vec;
            Point3d vec2 = node + nodeVec;
            double d = arctol * 1.5;
            if (arctol < 0.001)
                d *= 10;
            if (vec1.Distance(vec2) > d)
            {
                if (vec1.Distance(vec2) > d)
                {
                    return false;
                }
            }
            return true;
        }
    }


}
