/*
 * Rebuilds a five-axis cutting path so that its corners can be machined within the head's tilt
 * limit. CreateLoops splits the nodes into runs of equal OriginalIndex and turns each run into a
 * pair of top and bottom polylines. FixCorners2 then handles each junction between neighbouring
 * pairs: at inside corners it trims the curves and adds a swept transition from GetInnerCurve, and
 * at outside corners it lengthens the curves with ExtendLoopMax or ExtendLoop and then
 * ExtendCurve. An origindex list, filled in step with the output pairs, lets CreateLoops give
 * every resampled node its run's original index. CalcLines and its FixMaxAngle and FixMaxTilt
 * passes build ruling lines between two curves by inserting parameters into a linked list until no
 * split is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : devDept.Eyeshot.Block
    {
        /// <summary>
        /// Splits pts into runs, fixes the corners between them and resamples the result into new
        /// nodes when FixCorners2 returns pairs; an empty list or a single run returns pts itself.
        /// </summary>
        private List<Cutting5xNode> CreateLoops(List<Cutting5xNode> pts)
        {
            List<List<Cutting5xNode>> toolpaths = new List<List<Cutting5xNode>>();
            List<Cutting5xNode> tps = new List<Cutting5xNode>();
            // runIndex[k] holds the OriginalIndex of toolpaths[k], so per-pair indices from
            // FixCorners2 can be mapped back to original indices.
            List<int> runIndex = new List<int>();

            if (pts.Count > 0)
            {
                var org_index = pts[0].OriginalIndex;

                //split toolpaths in block 
                for (int i = 0; i < pts.Count; i++)
                {
                    Cutting5xNode node = pts[i];
                    int next_index = node.OriginalIndex;

                    // A node with index -1 is treated as part of the current run, so it never
                    // starts a new one.
                    if (next_index == -1)
                        next_index = org_index;
                    // Example: indices 3,3,-1,5,5 give runs [n0..n3] with index 3 and [n3,n4] with
                    // index 5. The node where the index changes closes the old run and also opens
                    // the new one, so neighbouring sub-curves share that point.
                    if (next_index != org_index)
                    {
                        tps.Add(node);
                        toolpaths.Add(tps);
                        runIndex.Add(org_index);
                        tps = new List<Cutting5xNode>(); //new tp block

                        org_index = next_index;
                    }

                    tps.Add(node);
                }

                // tps gets a node in every iteration, so here it is non-empty whenever pts was and
                // the last run is added.
                if (tps.Count > 0)
                {
                    toolpaths.Add(tps);
                    runIndex.Add(org_index);
                }

                //create subsurces
                List<KeyValuePair<CompCurve, CompCurve>> subcurves = new List<KeyValuePair<CompCurve, CompCurve>>();

                foreach (List<Cutting5xNode> t in toolpaths)
                {
                    List<Point3D> ps_top = new List<Point3D>();
                    List<Point3D> ps_bot = new List<Point3D>();

                    foreach (var n in t)
                    {
                        ps_top.Add(new Point3D(n.pt.x, n.pt.y, n.pt.z));
                        // The bottom point lies at pt minus CutVector, so the top and bottom
                        // polylines of a run have matching vertices.
                        ps_bot.Add(new Point3D(n.pt.x - n.CutVector.x, n.pt.y - n.CutVector.y, n.pt.z - n.CutVector.z));
                    }

                    // Each pair keeps the top curve as Key and the bottom curve as Value;
                    // FixCorners2 and the rebuild below both rely on this order.
                    subcurves.Add(new KeyValuePair<CompCurve, CompCurve>(
                        new CompCurve(new LinearPath(ps_top), 0.001),
                        new CompCurve(new LinearPath(ps_bot), 0.001)));
                }

                //fix right corners
                List<int> origindex = new List<int>();
                // origindex starts empty and FixCorners2 adds one run index per returned pair;
                // with fewer than two runs it stays empty and pts is returned unchanged.
                subcurves = FixCorners2(subcurves, origindex);

                if (origindex.Count > 0)
                {
                    //re-create full tooolpath from subcurves
                    List<Cutting5xNode> ra = new List<Cutting5xNode>();

                    for (int i = 0; i < subcurves.Count; i++)
                    {
                        KeyValuePair<CompCurve, CompCurve> kv = subcurves[i];
                        CompCurve c1 = kv.Key;
                        CompCurve c2 = kv.Value;

                        // The longer curve is sampled with tolerance 0.01, so the denser side sets
                        // the point count, and each sample's parameter is evaluated on the other
                        // curve to find its partner.
                        if (c1.Length > c2.Length)
                        {
                            foreach (var x in c1.Flatten(0.01))
                            {
                                //get point from other surface
                                Cutting5xNode n = new Cutting5xNode(x.Key, new Vector3D(c2.Eval(x.Value), x.Key));
                                // The vector from the bottom point to the top point becomes the
                                // cut vector, as when ps_bot was built; origindex maps the pair to
                                // its run and runIndex maps the run to its original index.
                                n.OriginalIndex = runIndex[origindex[i]];
                                ra.Add(n);
                            }
                        }
                        else
                        {
                            foreach (var x in c2.Flatten(0.01))
                            {
                                //get point from other surface
                                Point3D pt = c1.Eval(x.Value);
                                // Here the top point comes from c1 at the bottom sample's
                                // parameter, and the vector again runs from bottom to top.
                                Cutting5xNode n = new Cutting5xNode(pt, new Vector3D(x.Key, pt));

                                n.OriginalIndex = runIndex[origindex[i]];
                                ra.Add(n);
                            }
                        }
                    }

                    return ra;
                }
            }

            return pts;
        }

        /// <summary>
        /// For each junction the previous pair is appended unchanged, appended trimmed with a
        /// transition pair, or appended extended. The altered next pair is written back into
        /// subcurves[i], so the following junction starts from it. The last pair is appended at the
        /// final junction. Fewer than two pairs return the input and leave origindex empty.
        /// </summary>
        private List<KeyValuePair<CompCurve, CompCurve>> FixCorners2(List<KeyValuePair<CompCurve, CompCurve>> subcurves, List<int> origindex)
        {
            if (subcurves.Count < 2)
                return subcurves;


            // cnt is the number of intervals GetInnerCurve samples, which gives 21 points on a
            // transition curve.
            int cnt = 20;

            Machine2 mac;
            Material2 mat;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            List<KeyValuePair<CompCurve, CompCurve>> ret = new List<KeyValuePair<CompCurve, CompCurve>>();

            for (int i = 1; i < subcurves.Count; i++)
            {
                CompCurve c11 = subcurves[i - 1].Key;
                CompCurve c12 = subcurves[i].Key;
                CompCurve c21 = subcurves[i - 1].Value;
                CompCurve c22 = subcurves[i].Value;
                Curve ic = null;

                bool add = true;                

                // Tilt is measured between the previous pair's top and bottom end points; for
                // example, top (10,0,10) over bottom (0,0,0) gives 45 degrees.
                double tilt = GetTilt(c11.EndPoint, c21.EndPoint);
                // Top and bottom corners are classed separately. A corner counts as outer only
                // when neither is inner, and that includes straight joins with parallel tangents.
                bool isinner1 = IsInsideCorner(c11, c12, (Settings.Kerf == KerfType.Right));
                bool isinner2 = IsInsideCorner(c21, c22, (Settings.Kerf == KerfType.Right));
                bool isouter = !isinner1 && !isinner2;

                // OutsideTurnAngle returns radians, so the product is in degrees to match
                // Settings.LoopsAngle; a right-angle turn gives 90.
                double angle = OutsideTurnAngle(c11, c12) * BevAPI.RadToDeg;

                // maxtilt only sets the loop threshold; the validity test and the extensions below
                // use mac.HeadMaxTilt.
                double maxtilt = (Settings.LoopsTiltByMachine) ? mac.HeadMaxTilt : Settings.LoopsTilt;

                // A loop needs an outer corner that already reaches the tilt threshold and turns
                // by more than LoopsAngle. A tilt beyond the head limit enters the branch below on
                // its own.
                bool doloop = (isouter && tilt >= maxtilt && angle > Settings.LoopsAngle);

                if (!TiltValid(c11.EndPoint, c21.EndPoint, mac.HeadMaxTilt) || doloop)                   
                {
                    if (isinner1 || isinner2)
                    {
                        // The first attempt puts a transition on the top curves, swept about the
                        // bottom corner point c21.EndPoint.
                        ic = GetInnerCurve(c11, c12, mac, c21, cnt, true);

                        if (ic != null)
                        {
                            // Splitting at the parameters of ic's ends keeps the part of c11
                            // before the transition and the part of c12 after it.
                            c11 = c11.Split(c11.Param(ic.StartPoint))[0];
                            c12 = c12.Split(c12.Param(ic.EndPoint))[1];

                            //update curve 
                            subcurves[i] = new KeyValuePair<CompCurve, CompCurve>(c12, c22);

                            // The transition pair has ic on top and a curve reduced to the point
                            // c21.EndPoint below it, so in the rebuild every sample of ic is
                            // paired with that one point.
                            ret.Add(new KeyValuePair<CompCurve, CompCurve>(c11, c21));
                            CompCurve t1 = new CompCurve(ic, 0.001);
                            CompCurve t2 = new CompCurve(c21.EndPoint, 0.001);
                            ret.Add(new KeyValuePair<CompCurve, CompCurve>(t1, t2));

                            // Both added pairs belong to the run of pair i-1, so two entries keep
                            // origindex aligned with ret.
                            origindex.Add(i - 1);
                            origindex.Add(i - 1);

                            add = false;
                        }
                        else
                        {
                            //try inner curve on bottom
                            ic = GetInnerCurve(c21, c22, mac, c11, cnt, false);

                            // In this mirror case the bottom curves are trimmed around a
                            // transition swept about the top corner point c11.EndPoint, and that
                            // point becomes the top of the transition pair.
                            if (ic != null)
                            {
                                c21 = c21.Split(c21.Param(ic.StartPoint))[0];
                                c22 = c22.Split(c22.Param(ic.EndPoint))[1];

                                //update curve 
                                subcurves[i] = new KeyValuePair<CompCurve, CompCurve>(c12, c22);

                                ret.Add(new KeyValuePair<CompCurve, CompCurve>(c11, c21));
                                CompCurve t1 = new CompCurve(c11.EndPoint, 0.001);
                                CompCurve t2 = new CompCurve(ic, 0.001);
                                ret.Add(new KeyValuePair<CompCurve, CompCurve>(t1, t2));

                                origindex.Add(i - 1);
                                origindex.Add(i - 1);

                                add = false;
                            }
                        }
                    }
                    else if (isouter)
                    {
                        //do loop
                        CompCurve t1, t2, t3, t4;
                        // e1 to e4 record which curve ends were extended; an out curve is used
                        // only when its flag is true.
                        bool e1 = false;
                        bool e2 = false;
                        bool e3 = false;
                        bool e4 = false;

                        // The default mode extends each end to the foot of the perpendicular from
                        // the other surface's corner point, or by 5 tool diameters when that foot
                        // lies behind the end. Minimal mode stops where the tilt to the corner
                        // point reaches the smaller of the head limit and the current tilt.
                        if (!Settings.LoopsMinimal)
                        {
                            // c11 and c21 grow past their ends (forward), while c12 and c22 grow
                            // before their starts.
                            e1 = ExtendLoopMax(c11, c21.EndPoint, true, out t1, Settings.ToolDiameter*5);
                            e2 = ExtendLoopMax(c12, c21.EndPoint, false, out t2, Settings.ToolDiameter*5);
                            e3 = ExtendLoopMax(c21, c11.EndPoint, true, out t3, Settings.ToolDiameter*5);
                            e4 = ExtendLoopMax(c22, c11.EndPoint, false, out t4, Settings.ToolDiameter*5);
                        }
                        else
                        {
                            e1 = ExtendLoop(c11, c21.EndPoint, true, Math.Min(mac.HeadMaxTilt, tilt), out t1);
                            e2 = ExtendLoop(c12, c21.EndPoint, false, Math.Min(mac.HeadMaxTilt, tilt), out t2);
                            e3 = ExtendLoop(c21, c11.EndPoint, true, Math.Min(mac.HeadMaxTilt, tilt), out t3);
                            e4 = ExtendLoop(c22, c11.EndPoint, false, Math.Min(mac.HeadMaxTilt, tilt), out t4);
                        }

                        if (e1) c11 = t1;

                        if (e2) c12 = t2;

                        if (e3) c21 = t3;

                        if (e4) c22 = t4;

                        // If any end was extended, all four ends get one more tool diameter of
                        // straight line, including ends whose loop extension failed.
                        if (e1 || e2 || e3 || e4)
                        {
                            c11 = ExtendCurve(c11, mac.ToolDiameter, true);
                            c12 = ExtendCurve(c12, mac.ToolDiameter, false);
                            c21 = ExtendCurve(c21, mac.ToolDiameter, true);
                            c22 = ExtendCurve(c22, mac.ToolDiameter, false);
                        }

                        //update curve 
                        subcurves[i] = new KeyValuePair<CompCurve, CompCurve>(c12, c22);

                        // No transition pair is added here. The extended previous pair ends and
                        // the extended next pair starts away from the corner, and the rebuilt node
                        // list goes straight from one to the other.
                        ret.Add(new KeyValuePair<CompCurve, CompCurve>(c11, c21));

                        origindex.Add(i - 1);

                        add = false;
                    }
                }
                        
                // This is also reached when the branch was entered but neither inner transition
                // could be built.
                if (add)
                {
                    ret.Add(new KeyValuePair<CompCurve, CompCurve>(c11, c21));
                    origindex.Add(i - 1);
                }

                // The last pair has no following junction, so it is appended here with its own
                // index i, including any change the junction made to it.
                if (i == subcurves.Count - 1)
                {
                    ret.Add(new KeyValuePair<CompCurve, CompCurve>(c12, c22));
                    origindex.Add(i);
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds a straight segment of length dist after the end point along the end tangent, or
        /// before the start point when forward is false. Example: end point (5,0,0), tangent
        /// (1,0,0) and dist 10 give the segment (5,0,0)-(15,0,0).
        /// </summary>
        private CompCurve ExtendCurve(CompCurve c, double dist, bool forward)
        {
            Vector3D tg = forward ? c.EndTangent() : c.StartTangent();
            Point3D pt = forward ? (Point3D) c.EndPoint.Clone() : (Point3D) c.StartPoint.Clone();

            // Setting Length scales the tangent, so the segment is dist long whatever the
            // tangent's magnitude.
            tg.Length = dist;

            Line l = forward ? new Line(pt, pt + tg) : new Line(pt - tg, pt);

            if (forward)
            {
                CompCurve c1 = new CompCurve(c);
                c1.Add(new CompCurve(l, 0.001));
                return c1;
            }

            CompCurve c2 = new CompCurve(l, 0.001);
            c2.Add(new CompCurve(c));
            return c2;
        }

        /// <summary>
        /// Extends c along its end or start tangent to the foot of the perpendicular from bpt onto
        /// that tangent line. It returns false, with tc1 null, when no extension is made.
        /// </summary>
        private bool ExtendLoopMax(CompCurve c, Point3D bpt, bool forward, out CompCurve tc1, double minlength = 0)
        {
            tc1 = null;

            //bottom sub curve tangent
            Vector3D tg1 = forward ? c.EndTangent() : c.StartTangent();

            //bottom sub curve tangent extension line
            Segment3D ls = forward
                ? new Segment3D((Point3D) c.EndPoint.Clone(), c.EndPoint + tg1)
                : new Segment3D((Point3D) c.StartPoint.Clone(), c.StartPoint - tg1);



                // For a backward extension the segment points against the start tangent, so
                // positive parameters lie beyond the free end in both cases.
                Line3d l3d3 =
                    new Line3d(ls.P0.X, ls.P0.Y, ls.P0.Z, ls.P1.X, ls.P1.Y, ls.P1.Z);

                // A zero tangent gives a line with no direction, and the curve is then left as it
                // is.
                if (l3d3.Length <= 0)
                    return false;

                // Example: for a segment from (0,0,0) to (1,0,0) and bpt (3,2,0), the closest
                // point is (3,0,0), ahead of the start, so the extension ends there.
                Point3d cp = l3d3.ClosestPointInfinite(new Point3d(bpt.X, bpt.Y, bpt.Z));

                double cp1 = l3d3.Param(cp);

                // When bpt projects at or behind the curve end, a positive minlength puts the end
                // point minlength along Direction instead; without it no extension is made.
                if (cp1 <= 0 && minlength > 0)
                {
                    cp = l3d3.Start + l3d3.Direction*minlength;
                    cp1 = l3d3.Param(cp);
                }


                if (cp1 > 0)
                {
                    //add extended subcurve
                    Line l = forward
                        ? new Line(ls.P0, new Point3D(cp.x, cp.y, cp.z))
                        : new Line(new Point3D(cp.x, cp.y, cp.z), ls.P0);

                    if (forward)
                    {
                        tc1 = new CompCurve(c);
                        tc1.Add(new CompCurve(l, 0.001));
                        return true;
                    }

                    tc1 = new CompCurve(l, 0.001);
                    tc1.Add(c);
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Extends c along its end or start tangent to the first point ahead where the tangent line
        /// meets the vertical cone about bpt with half-angle maxtilt minus 0.1 degrees. The cone is
        /// two-sided, so this works whether bpt lies below or above the line.
        /// </summary>
        private bool ExtendLoop(CompCurve c, Point3D bpt, bool forward, double maxtilt, out CompCurve tc1)
        {
            tc1 = null;

            //bottom sub curve tangent
            Vector3D tg1 = forward ? c.EndTangent() : c.StartTangent();

            //bottom sub curve tangent extension line
            Segment3D ls = forward
                ? new Segment3D((Point3D)c.EndPoint.Clone(), c.EndPoint + tg1)
                : new Segment3D((Point3D)c.StartPoint.Clone(), c.StartPoint - tg1);

            Line3d l3d = new Line3d(ls.P0.X, ls.P0.Y, ls.P0.Z, ls.P1.X, ls.P1.Y, ls.P1.Z);

            double t1, t2, t;

            // The 0.1 degree margin keeps the new end just inside the limit that TiltValid checks.
            if (IntersectLineCone(l3d, new Point3d(bpt.X, bpt.Y, bpt.Z), (maxtilt - 0.1)*BevAPI.DegToRad, out t1, out t2))
            {
                // Only hits ahead of the end point count. A line that meets the cone only behind
                // it, or only at t = 0, is not extended.
                if (GetSmallestLargerThanZero(t1, t2, out t))
                {
                    Point3d pt = l3d.Eval(t);
                    //add extended subcurve
                    Line l = forward
                        ? new Line(ls.P0, new Point3D(pt.x, pt.y, pt.z))
                        : new Line(new Point3D(pt.x, pt.y, pt.z), ls.P0);

                    if (forward)
                    {
                        tc1 = new CompCurve(c);
                        tc1.Add(new CompCurve(l, 0.001));
                        return true;
                    }

                    tc1 = new CompCurve(l, 0.001);
                    tc1.Add(c);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Intersects the infinite line Start + t(End - Start) with the two-sided cone whose
        /// vertical axis runs through coneVertex: a point is on it when its squared horizontal
        /// distance from the vertex equals its squared height difference times tan squared of
        /// coneAngle. Substituting the line gives A t^2 + B t + C = 0.
        /// </summary>
        private bool IntersectLineCone(Line3d line, Point3d coneVertex, double coneAngle, out double t1, out double t2)
        {
            // Define the direction of the line segment
            double dx = line.End.X - line.Start.X;
            double dy = line.End.Y - line.Start.Y;
            double dz = line.End.Z - line.Start.Z;

            // Define the vector from the cone vertex to the start of the line
            double ex = line.Start.X - coneVertex.X;
            double ey = line.Start.Y - coneVertex.Y;
            double ez = line.Start.Z - coneVertex.Z;

            // Calculate quadratic coefficients
            double tanCone = Math.Tan(coneAngle);

            // Example: vertex at origin, line from (0,0,1) to (1,0,1) and coneAngle 45 degrees
            // give A=1, B=0, C=-1 and t=±1; t=1 is (1,0,1), at 45 degrees from the vertex.
            double A = (dx * dx + dy * dy - dz * dz * tanCone * tanCone);
            double B = 2 * (dx * ex + dy * ey - dz * ez * tanCone * tanCone);
            double C = (ex * ex + ey * ey - ez * ez * tanCone * tanCone);

            // Solve quadratic equation for t
            List<double> L = new List<double>();

            // The returned count selects how many entries of L are read; with one root, both
            // outputs carry it.
            int q = Calc.SolveQuadric(A, B, C, L, 0.0001);

            if (q == 0)
            {
                t1 = t2 = 0;
            }
            else if (q == 1)
            {
                t1 = L[0];
                t2 = L[0];
            }
            else
            {
                t1 = L[0];
                t2 = L[1];
            }

            return q != 0;
        }

        /// <summary>
        /// Returns the smaller positive value: (1,3) gives 1 and (-2,3) gives 3. (0,-1) gives false
        /// with t set to 0, because zero does not count as positive.
        /// </summary>
        private bool GetSmallestLargerThanZero(double t1, double t2, out double t)
        {
            if (t1 > 0)
            {
                if (t2 > 0)
                    t = Math.Min(t1, t2);
                else
                    t = t1;

                return true;
            }

            if (t2 > 0)
            {
                t = t2;
                return true;
            }

            t = 0;
            return false;
        }

        /// <summary>
        /// Finds the points on c1 and c2 nearest the corner point c.EndPoint that still keep the
        /// tilt to it within the head limit minus 0.1 degrees. It then sweeps a curve from the
        /// first point to the second and returns null if either point is missing.
        /// </summary>
        private Curve GetInnerCurve(CompCurve c1, CompCurve c2, Machine2 mac, CompCurve c, int cnt, bool top)
        {
            //limit c1 to mac.MaxTilt, c2 as well
            Point3D c1ept = FindValidTilt(c1, mac.HeadMaxTilt - 0.1, c.EndPoint, true, top);
            Point3D c2ept = FindValidTilt(c2, mac.HeadMaxTilt - 0.1, c.EndPoint, false, top);

            if (c1ept != null && c2ept != null)
            {
                Line l1 = new Line(c1ept, c.EndPoint);
                Line l2 = new Line(c2ept, c.EndPoint);

                // The end tangents of l1 and l2 point into c.EndPoint. After negation they point
                // from the corner towards c1ept and c2ept, and their angles from the Z axis give
                // the sweep's start and end angles a1 and a2 in radians.
                Vector3D tg1 = (Vector3D) l1.EndTangent.Clone();
                Vector3D tg2 = (Vector3D) l2.EndTangent.Clone();

                tg1.Normalize();
                tg2.Normalize();
                tg1.Negate();
                tg2.Negate();

                //get angle between axis z
                double a1 = Vector3D.AngleBetween(Vector3D.AxisZ, tg1);
                double a2 = Vector3D.AngleBetween(Vector3D.AxisZ, tg2);

                //create line from cPt between c11Pt and c21Pt
                Line l = new Line(c1ept, c2ept);

                List<Point3D> pts = new List<Point3D>();

                // At each of cnt+1 steps, the point at fraction j/cnt of the chord c1ept-c2ept
                // fixes a vertical plane through c.EndPoint. A vertical line is rotated in that
                // plane by a blended angle and set to a blended length; at j = 0 both match l1,
                // and at j = cnt both match l2.
                for (int j = 0; j <= cnt; j++)
                {
                    double t = l.Domain.ParameterAt((double) j/cnt);
                    Point3D pt = l.PointAt(t);

                    Plane pl = new Plane(c.EndPoint, c.EndPoint + Vector3D.AxisZ, pt);

                    //start vector rotated to plane
                    Line l3 = new Line(c.EndPoint, c.EndPoint + Vector3D.AxisZ);
                    // Example: with l1 of length 4 and l2 of length 6, sample j=10 of 20 gets
                    // angle (a1+a2)/2 and distance 5.
                    double a = a1 + (a2 - a1)*((double) j/cnt);

                    l3.Rotate(a, pl.AxisZ, l3.StartPoint);


                    //get distance between points
                    double dist = l1.Length() + (l2.Length() - l1.Length())*((double) j/cnt);
                    Vector3D tg = (Vector3D) l3.StartTangent.Clone();
                    tg.Length = dist;

                    l3.EndPoint = l3.StartPoint + tg;

                    pts.Add(l3.EndPoint);
                }

                // A degree-3 global interpolation through the samples gives the transition curve,
                // whose end points FixCorners2 uses to split the corner curves.
                return Curve.GlobalInterpolation(pts, 3);
            }

            return null;
        }

        /// <summary>
        /// Starts at the point of c closest to bp and steps the parameter by 0.01 towards the end
        /// (forward) or the start, keeping the last point whose tilt to bp is still valid. Returns
        /// null if the closest point already exceeds the limit.
        /// </summary>
        private Point3D FindValidTilt(CompCurve c, double headMaxTilt, Point3D bp, bool forward, bool top)
        {
            Point3D p = c.ClosestPointTo(bp);

            // The top point goes first: for a top curve c supplies it, and for a bottom curve bp
            // does, which matches the direction GetTilt measures.
            if (top && !TiltValid(p, bp, headMaxTilt) || (!top && !TiltValid(bp, p, headMaxTilt)))
                return null;

            if (forward)
            {
                double r = c.Param(p);

                // Starting at parameter 0.40, for example, it tests 0.40, 0.41 and so on until a
                // sample fails or the parameter reaches 1.0.
                for (double i = r; i < 1.0; i += 0.01)
                {
                    Point3D p1 = c.Eval(i);
                    // For a top curve this breaks when TiltValid(p1, bp) fails, and for a bottom
                    // curve when TiltValid(bp, p1) fails.
                    if ((!top || !TiltValid(p1, bp, headMaxTilt)) && (top || !TiltValid(bp, p1, headMaxTilt)))
                        break;

                    p = p1;
                }
            }
            else
            {
                double r = c.Param(p);

                for (double i = r; i > 0.0; i -= 0.01)
                {
                    Point3D p1 = c.Eval(i);
                    if ((!top || !TiltValid(p1, bp, headMaxTilt)) && (top || !TiltValid(bp, p1, headMaxTilt)))
                        break;

                    p = p1;
                }
            }

            return p;
        }

        /// <summary>
        /// Returns the angle in degrees between the Z axis and the vector from p2 to p1. With p1
        /// above p2, a vertical cut gives 0, and (10,0,10) over (0,0,0) gives 45.
        /// </summary>
        private double GetTilt(Point3D p1, Point3D p2)
        {
            Vector3D v = new Vector3D(p1, p2);
            v.Normalize();
            v.Negate();

            return Vector3D.AngleBetween(Vector3D.AxisZ, v)*BevAPI.RadToDeg;
        }

        private bool TiltValid(Point3D p1, Point3D p2, double headMaxTilt)
        {
            // The 0.01 degree allowance lets a tilt exactly at the limit, or a hair above it
            // through rounding, count as valid.
            return GetTilt(p1, p2) < headMaxTilt + 0.01;
        }


        /// <summary>
        /// The Z of the cross product of the incoming end tangent and the outgoing start tangent is
        /// positive for a left turn in XY and negative for a right turn. A right turn is inside for
        /// a right-side tool, a left turn for a left-side tool. Example: (1,0,0) then (0,1,0) gives
        /// Z = 1. A zero Z is never inside.
        /// </summary>
        private bool IsInsideCorner(CompCurve c1, CompCurve c2, bool toolOnRight)
        {
            Vector3D v1 = c1.EndTangent();
            Vector3D v2 = c2.StartTangent();

            Vector3D v3 = Vector3D.Cross(v1, v2);

            return (v3.Z < 0 && toolOnRight) || (v3.Z > 0 && !toolOnRight);
        }

        /// <summary>
        /// Returns 0 for a straight continuation, π/2 for a right angle, and 0 when either tangent
        /// has zero length and can't be normalized.
        /// </summary>
        private double OutsideTurnAngle(CompCurve c1, CompCurve c2)
        {
            Vector3D v1 = (Vector3D) c1.EndTangent().Clone();
            Vector3D v2 = (Vector3D) c2.StartTangent().Clone();

            //return in rad
            return (v1.Normalize() && v2.Normalize()) ? Vector3D.AngleBetween(v1, v2) : 0;
        }

        /// <summary>
        /// Samples c1 at parameters i/cnt for i from 0 to cnt-1, so 1 is excluded; cnt 4 gives 0,
        /// 0.25, 0.5 and 0.75. Each line is offset by a vector blended linearly from
        /// c1.Start→c2.Start to c1.End→c2.End.
        /// </summary>
        private IEnumerable<Line> CalcLines2(CompCurve c1, CompCurve c2, int cnt)
        {
            List<Line> ret = new List<Line>();

            Vector3D sv = new Vector3D(c1.StartPoint, c2.StartPoint);
            Vector3D ev = new Vector3D(c1.EndPoint, c2.EndPoint);

            for (int i = 0; i < cnt; i++)
            {
                double p = i/(double) cnt;

                Vector3D v = sv + (ev - sv)*p;
                Point3D pt = c1.Eval(p);

                Line l = new Line(pt, pt + v);

                ret.Add(l);
            }

            return ret;
        }

        /// <summary>
        /// For the default cut type, builds lines from c1 to c2 at shared parameters and adds
        /// parameters until the angle and tilt passes find nothing more to split. Other cut types
        /// go to CalcLinesTop with the start and end offset vectors.
        /// </summary>
        private List<Line> CalcLines(CompCurve c1, CompCurve c2, double acc, double maxtilt, double maxangle)
        {
            if (Settings.CutType != default(CuttingType))
            {
                //get direction for surface 2
                Vector3D v1 = new Vector3D(c1.StartPoint, c2.StartPoint);
                Vector3D v2 = new Vector3D(c1.EndPoint, c2.EndPoint);

                return CalcLinesTop(c1, acc, maxtilt, maxangle, v1, v2);
            }

            List<Line> lines = new List<Line>();

            //flattening tolerance for subcurves
            const double FLATTEN_FACTOR_SUB = 0.1;

            //get flattened points
            List<KeyValuePair<Point3D, double>> pts1 = c1.Flatten(acc * FLATTEN_FACTOR_SUB);
            List<KeyValuePair<Point3D, double>> pts2 = c2.Flatten(acc * FLATTEN_FACTOR_SUB);



            // Each entry pairs a parameter with the line between c1 and c2 at that parameter,
            // starting with the two end lines.
            LinkedList<KeyValuePair<double, Line>> pars = new LinkedList<KeyValuePair<double, Line>>();
            pars.AddFirst(new KeyValuePair<double, Line>(0, new Line(c1.StartPoint, c2.StartPoint)));
            pars.AddLast(new KeyValuePair<double, Line>(1.0, new Line(c1.EndPoint, c2.EndPoint)));
            Flatten(c1, c2, pars, pts1, pts2, pars.First, pars.Last, acc);
                
            //fix max tilt and find corrected line
            while (FixMaxAngle(c1, c2, pars, maxangle)) { }
            // Each call makes one pass and reports whether it inserted anything, so passes repeat.
            // All angle splits run before any tilt split, and a pass stops early once the list
            // exceeds its cap: 100 for angle, 50 for tilt.
            while (FixMaxTilt(c1, c2, pars, maxtilt)) { }


            //create new lines from fixed pars
            List<double> pars2 = new List<double>();

            foreach (KeyValuePair<double, Line> p in pars)
                pars2.Add(p.Key);

            // Sorting and merging keys closer than 1e-6 gives one line per parameter, in
            // increasing order.
            pars2.Sort();
            pars2 = BevAPI.Unique(pars2, 1e-6);

            foreach (double p in pars2)
                lines.Add(new Line(c1.Eval(p), c2.Eval(p)));


            //second fix
            int foundpos = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Length() < 1e-4)
                {
                    //find next                                          
                    for (int j = i + 1; j < lines.Count; j++)
                    {
                        if (lines[j].Length() >= 1e-4)
                        {
                            foundpos = j;
                            break;
                        }
                    }

                    if (foundpos >= 0)
                    {
                        Vector3D tg = new Vector3D(lines[foundpos].StartPoint, lines[foundpos].EndPoint);
                        lines[i].EndPoint = lines[i].StartPoint + tg;
                    }
                }
                else
                {
                    foundpos = i;
                }
            }

            return lines;
        }


        /// <summary>
        /// Pairs points of c1 and c2 at equal fractions of their lengths over 100 samples; i/99
        /// includes both ends. Lengths 99 and 198 pair distance 10 with 20 at i = 10. A sample is
        /// skipped when either length can't be turned into a parameter.
        /// </summary>
        private List<Line> TestNewFlatten(CompCurve c1, CompCurve c2, double acc)
        {
            CompositeCurve cc1 = c1.ToCompositeCurve();
            CompositeCurve cc2 = c2.ToCompositeCurve();

            List<Line> lines = new List<Line>();

            double l1 = cc1.Length();
            double l2 = cc2.Length();


            //get bottom point from top point
            for (int i = 0; i < 100; i++)
            {
                double p = (double)i / 99;

                double d1 = l1 * p;
                double d2 = l2 * p;

                double t1 = 0, t2 = 0;

                if (cc1.GetParamFromLength(d1, out t1) &&
                    cc2.GetParamFromLength(d2, out t2))
                {
                    lines.Add(new Line(cc1.PointAt(t1), cc2.PointAt(t2)));
                }
            }

            return lines;
        }


        /// <summary>
        /// Compares the directions of neighbouring lines. Where they differ by more than maxtilt
        /// and the parameters are over 1e-6 apart, a line at the mid-parameter is inserted, so 0
        /// and 0.5 gain 0.25.
        /// </summary>
        private bool FixMaxTilt(CompCurve c1, CompCurve c2, LinkedList<KeyValuePair<double, Line>> pars, double maxtilt)
        {
            LinkedListNode<KeyValuePair<double, Line>> n = pars.First;
            bool something = false;

            while (n != null)
            {
                LinkedListNode<KeyValuePair<double, Line>> next = n.Next;

                if (next != null)
                {
                    //subsurface tilt check
                    double p = n.Value.Key;
                    double np = next.Value.Key;

                    Vector3D v1 = new Vector3D(n.Value.Value.StartPoint, n.Value.Value.EndPoint);
                    Vector3D v2 = new Vector3D(next.Value.Value.StartPoint, next.Value.Value.EndPoint);

                    if (v1.Normalize() && v2.Normalize() && Vector3D.AngleBetween(v1, v2) > maxtilt && np - p > 1e-6)
                    {
                        //split subsurface
                        double p1 = (p + np) * 0.5;

                        // n becomes the inserted node, so n.Next below moves to the old next node,
                        // and the new interval is checked only on the next pass.
                        n = pars.AddAfter(n, new KeyValuePair<double, Line>(p1, new Line(c1.Eval(p1), c2.Eval(p1))));
                        something = true;
                    }
                }

                n = n.Next;

                if (pars.Count > 50)
                    break;
            }

            return something;
        }

        private bool FixMaxAngle(CompCurve c1, CompCurve c2, LinkedList<KeyValuePair<double, Line>> pars, double maxangle)
        {
            // ang is the smallest allowed interior angle at a node. A straight run gives π, so
            // with maxangle 0.5 any interior angle below about 2.64 is examined.
            double ang = (Math.PI) - maxangle;

            LinkedListNode<KeyValuePair<double, Line>> n = pars.First;
            bool something = false;

            while (n != null)
            {
                LinkedListNode<KeyValuePair<double, Line>> next = n.Previous;
                LinkedListNode<KeyValuePair<double, Line>> after = n.Next;

                if (next != null && after != null)
                {
                    //get angle at top
                    Point3D base_pt = n.Value.Value.StartPoint;

                    Vector3D v1t = new Vector3D(base_pt, next.Value.Value.StartPoint);
                    Vector3D v2t = new Vector3D(base_pt, after.Value.Value.StartPoint);

                    //get new sub start and end parameters
                    double p1 = (next.Value.Key + n.Value.Key) * 0.5;
                    // p1 and p2 are the mid-parameters of the two intervals around n, where the
                    // curve is compared with the sampled points.
                    double p2 = (n.Value.Key + after.Value.Key) * 0.5;

                    bool recalc = false;

                    if (v1t.Normalize() && v2t.Normalize())
                    {
                        double ang1 = Vector3D.AngleBetween(v1t, v2t); //in rad
                        // The node is split only when the curve points at p1 and p2 open the angle
                        // by more than a tenth of maxangle beyond ang1, meaning the curve strays
                        // from the chords there.
                        if (ang1 < ang)
                        {
                            Point3D ipt1 = c1.Eval(p1);
                            Point3D ipt2 = c1.Eval(p2);

                            v1t = new Vector3D(base_pt, ipt1);
                            v2t = new Vector3D(base_pt, ipt2);

                            if (v1t.Normalize() && v2t.Normalize())
                            {
                                double ang2 = Vector3D.AngleBetween(v1t, v2t);
                                if (ang2 > (ang1 + (maxangle * 0.1)))
                                {
                                    recalc = true;
                                }
                            }
                        }
                    }

                    // The bottom is checked only when the top found nothing, because one hit is
                    // enough to split.
                    if (!recalc)
                    {
                        //do same for bottom
                        //get angle at bottom
                        base_pt = n.Value.Value.EndPoint;

                        v1t = new Vector3D(base_pt, next.Value.Value.EndPoint);
                        v2t = new Vector3D(base_pt, after.Value.Value.EndPoint);

                        if (v1t.Normalize() && v2t.Normalize())
                        {
                            double ang1 = Vector3D.AngleBetween(v1t, v2t); //in rad
                            if (ang1 < ang)
                            {
                                // The bottom check evaluates on c2 here, as the top check does
                                // on c1.
                                Point3D ipt1 = c2.Eval(p1);
                                Point3D ipt2 = c2.Eval(p2);

                                v1t = new Vector3D(base_pt, ipt1);
                                v2t = new Vector3D(base_pt, ipt2);

                                if (v1t.Normalize() && v2t.Normalize())
                                {
                                    double ang2 = Vector3D.AngleBetween(v1t, v2t);
                                    if (ang2 > (ang1 + (maxangle * 0.1)))
                                    {
                                        recalc = true;
                                    }
                                }
                            }
                        }
                    }

                    // The line at p1 is inserted before n only if it is at least 1e-4 long.
                    if (recalc)
                    {
                        //split subsurface                                                    
                        Line l = new Line(c1.Eval(p1), c2.Eval(p1));

                        if (l.Length() > 1e-4)
                        {
                            pars.AddBefore(n, new KeyValuePair<double, Line>(p1, l));

                            // If after is the last node, a line at p2 is also inserted, so both
                            // intervals around n gain a midpoint.
                            something = true;

                            //readd n if last
                            if (after.Next == null)
                                pars.AddAfter(n, new KeyValuePair<double, Line>(p2, new Line(c1.Eval(p2), c2.Eval(p2))));
                        }
                    }
                }

                n = n.Next;

                if (pars.Count > 100)
                    break;
            }

            return something;
        }
    }
}
