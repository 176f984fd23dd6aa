namespace Cam2d2.Bev5xV2
{
    using DALVEREX.Genamo;
    using Genamo = DALVEREX.Genamo;
    using devDept.Eyeshot.Entities;
    using System;
    using System.Collections.Generic;
    using devDept.Geometry;

    /// <summary>
    /// Complex class to create micro loops for corner so 5 axis cut is within machine tilt limits
    /// </summary>
    internal class LoopCalculator
    {
        private KerfType Kerf;
        private double LoopsTilt;
        private double LoopsAngle;
        private bool LoopsMinimal;
        private double HeadMaxTilt;
        private double ToolDiam;
        private int LoopType;
        private double MinRadius;

        public LoopCalculator(KerfType kerf, double tilt, double ang, bool minimal, int looptype, double minradius, double headmaxtilt, double tooldiam)
        {
            Kerf = kerf;
            LoopsTilt = tilt;
            LoopsAngle = ang;
            LoopsMinimal = minimal;
            HeadMaxTilt = headmaxtilt;
            ToolDiam = tooldiam;
            LoopType = looptype;
            MinRadius = minradius;
        }

        /// <summary>
        /// Creru micro loops before and after corners that exceed tilt limits
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public List<Cutting5xNode> CreateLoops(List<Cutting5xNode> pts)
        {
            //split points into subcurves based on tool number
            List<List<Cutting5xNode>> subcurvespoints = new List<List<Cutting5xNode>>(); // [subcurve1[ptsofsubcurve1]],[subcurve2[ptsofsubcurve2]]]
            // Points with OriginalIndex -1 inherit the previous index, so they never start a new
            // subcurve. At each index change the boundary point goes into both neighbouring
            // subcurves, so consecutive subcurves share an end point and the corner stays
            // connected.
            List<Cutting5xNode> altpts = new List<Cutting5xNode>();
            List<int> runIndex = new List<int>();
            if (pts.Count > 0)
            {
                int oldindex = pts[0].OriginalIndex;
                for (int i = 0; i < pts.Count; i++)
                {
                    Cutting5xNode pt = pts[i];
                    int newindex = pt.OriginalIndex;
                    if (newindex == -1) { newindex = oldindex; }
                    if (newindex != oldindex)
                    {
                        //store results in new tool
                        altpts.Add(pt); //copy end point to start new curve
                        subcurvespoints.Add(altpts);
                        runIndex.Add(oldindex);
                        altpts = new List<Cutting5xNode>();
                        oldindex = newindex;
                    }
                    altpts.Add(pt);
                }
                if (altpts.Count > 0)
                {
                    subcurvespoints.Add(altpts);
                    runIndex.Add(oldindex);
                }
            }

            //convert all points to top and bot curves
            List<KeyValuePair<CompCurve, CompCurve>> subcurve = new List<KeyValuePair<CompCurve, CompCurve>>(); // <top,bot>,<top,bot>,<top,bot>
            foreach (List<Cutting5xNode> subpts in subcurvespoints)
            {
                List<Point3D> topcurv = new List<Point3D>();
                List<Point3D> botcurv = new List<Point3D>();
                foreach (Cutting5xNode pt in subpts)
                {
                    topcurv.Add(new Point3D(pt.pt.x, pt.pt.y, pt.pt.z));
                    // The bottom curve is each top point minus its cut vector, so top[i] and
                    // bot[i] always stay paired as one tool line.
                    botcurv.Add(new Point3D(pt.pt.x - pt.CutVector.x, pt.pt.y - pt.CutVector.y, pt.pt.z - pt.CutVector.z));
                }
                // Each pair is Key = top curve and Value = bottom curve, and both are built from
                // the same number of points.
                subcurve.Add(new KeyValuePair<CompCurve, CompCurve>(new CompCurve(new LinearPath(topcurv), 0.001), new CompCurve(new LinearPath(botcurv), 0.001)));
            }

            //find corners, create loops, swap to circular arcs if necessary
            List<int> origindex = new List<int>();//0,1,2
            for (int i = 0; i < subcurve.Count; i++) { origindex.Add(i); }
            try
            {
                // FixCorners2 both rewrites the curve list and fills the index list it is given,
                // so that list must be empty before this call.
                List<int> fixindex = new List<int>();
                subcurve = FixCorners2(subcurve, fixindex); //generates list of top and bottom curves like <t1,b1>,<t2,b2>,<t3,b3>
                origindex = fixindex;

                //its hard to generate micro loops, just extend all curves at loop and bottom will generate microloops
                if (LoopType > 0)
                {
                    List<KeyValuePair<CompCurve, CompCurve>> subcurve2 = new List<KeyValuePair<CompCurve, CompCurve>>(); // <top,bot>,<top,bot>,<top,bot>
                    List<int> origindex2 = new List<int>();//0,1,2
                    // LoopType 1 builds a tangent biarc. Any other positive value builds a
                    // line-arc-line loop whose arc respects MinRadius.
                    bool circarc = LoopType == 1;

                    // For every junction between subcurve s-1 and subcurve s, this emits the
                    // earlier subcurve followed by a bridging loop. That is why two origindex
                    // entries are added per step and the last subcurve is appended after the loop.
                    for (int s = 1; s < subcurve.Count; s++)
                    {
                        //create circular arc going from last subcurve to next subcurve
                        CompCurve circt = null;
                        CompCurve circb = null;
                        if (circarc)
                        {
                            try
                            {
                                circt = AddArc(subcurve[s - 1].Key, subcurve[s].Key, true);
                                circb = AddArc(subcurve[s - 1].Value, subcurve[s].Value, true);
                                // new offset
                                if (circt.Length > 0 && circb.Length > 0)
                                {
                                    // circt is passed by ref and replaced by a resampled top
                                    // curve. This keeps its point count equal to the new bottom
                                    // curve.
                                    circb = CalcBotLoopBiarc(ref circt, circb);
                                }
                            }
                            catch (Exception e) { circt = new CompCurve(0.001); circb = new CompCurve(0.001); }
                        }
                        else
                        {
                            circt = AddArc(subcurve[s - 1].Key, subcurve[s].Key, false, MinRadius);
                            circb = AddArc(subcurve[s - 1].Value, subcurve[s].Value, false, MinRadius);
                            if (circt.Length > 0 && circb.Length > 0)
                            {
                                // CalcBotLoop also replaces circt through ref, so that the top and
                                // bottom curves stay point-for-point aligned.
                                circb = CalcBotLoop(ref circt, circb);
                            }
                        }
                        subcurve2.Add(new KeyValuePair<CompCurve, CompCurve>(subcurve[s - 1].Key, subcurve[s - 1].Value));
                        subcurve2.Add(new KeyValuePair<CompCurve, CompCurve>(circt, circb));
                        // The bridging loop gets the same original index as the subcurve it
                        // leaves.
                        origindex2.Add(origindex[s - 1]);
                        origindex2.Add(origindex[s - 1]);
                    }
                    subcurve2.Add(new KeyValuePair<CompCurve, CompCurve>(subcurve[subcurve.Count - 1].Key, subcurve[subcurve.Count - 1].Value));
                    origindex2.Add(origindex[origindex.Count - 1]);
                    subcurve = subcurve2;
                    origindex = origindex2;
                }
            }
            catch (Exception e)
            {
            }

            //put the top and bottom points togther as line segments and sub divide
            List<Cutting5xNode> newpts = new List<Cutting5xNode>();
            for (int curv = 0; curv < subcurve.Count; curv++) //for each curve split which contains corners
            {
                KeyValuePair<CompCurve, CompCurve> crvs = subcurve[curv];      //top=key raft=value
                CompCurve c1 = crvs.Key;
                CompCurve c2 = crvs.Value;
                // A pair is skipped only when both curves are empty. A pair made of a curve and a
                // single collapsed point is still emitted, and it then fans the tool around that
                // fixed point.
                if (c1.EdgeCount > 0 || c2.EdgeCount > 0)
                {
                    List<Line> lines = CalcLines(c1, c2); //each line is vector representing a tool turn
                    foreach (Line l in lines)
                    {
                        // Each output node sits on the top curve. Its vector is built from the two
                        // ends of the top/bottom line, so it encodes the tool direction and length
                        // at that position.
                        Cutting5xNode n = new Cutting5xNode(l.StartPoint, new Vector3D(l.EndPoint, l.StartPoint));
                        n.OriginalIndex = runIndex[origindex[curv]];
                        newpts.Add(n);
                    }
                }
            }
            return newpts;
        }

        /// <summary>
        /// Create inset tool path and and exact copy except backed up away from model, use intersecting half cone lines to make this as fast as possible
        /// </summary>
        /// <param name="ltop"></param>
        /// <param name="lbot"></param>
        /// <returns>Inset tool path</returns>
        private CompCurve CalcBotLoopBiarc(ref CompCurve ltop, CompCurve lbot)
        {
            Genamo.Point3d sbot = BevAPI.Point3d(ltop.StartPoint);
            Genamo.Point3d ebot = BevAPI.Point3d(ltop.EndPoint);
            Genamo.Point3d stop = BevAPI.Point3d(lbot.StartPoint);
            Genamo.Point3d etop = BevAPI.Point3d(lbot.EndPoint);

            Genamo.Vector3d v1 = new Genamo.Vector3d(sbot, stop);
            Genamo.Vector3d v2 = new Genamo.Vector3d(ebot, etop);

            List<Point3D> newtop = new List<Point3D>();
            List<Point3D> newbot = new List<Point3D>();

            // Here the whole top curve is resampled at 0.1 and replaced, so the bottom is always a
            // point-for-point offset of the top.
            List<Point3D> pts = ltop.Flatten2(0.1);
            double totlen = new LinearPath(pts).Length();
            double currlen = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                if (i > 0)
                {
                    currlen += pts[i - 1].DistanceTo(pts[i]);
                }
                // Fraction of arc length travelled: after 3 of 10 length units the offset is 30%
                // of the way from v1 to v2.
                double dista = currlen / totlen;
                Genamo.Vector3d v = v1.Interpolate(v2, dista);

                Genamo.Point3d tpt = BevAPI.Point3d(pts[i]);
                Genamo.Point3d bpt = tpt + v;

                newtop.Add(BevAPI.Point3D(tpt));
                newbot.Add(BevAPI.Point3D(bpt));
            }

            LinearPath lptop = new LinearPath(newtop);
            ltop = new CompCurve(lptop, 0.001);
            LinearPath lpbot = new LinearPath(newbot);
            return new CompCurve(lpbot, 0.001);
        }

        /// <summary>
        /// Create inset tool path and and exact copy except backed up away from model, use intersecting half cone lines to make this as fast as possible
        /// </summary>
        /// <param name="ltop"></param>
        /// <param name="lbot"></param>
        /// <returns>Inset tool path</returns>
        private CompCurve CalcBotLoop(ref CompCurve ltop, CompCurve lbot)
        {
            // The end offsets are taken from the ends of the top and bottom curves: v1 is the
            // top-to-bottom vector at the start and v2 at the end.
            Genamo.Point3d sbot = BevAPI.Point3d(ltop.StartPoint);
            Genamo.Point3d ebot = BevAPI.Point3d(ltop.EndPoint);
            Genamo.Point3d stop = BevAPI.Point3d(lbot.StartPoint);
            Genamo.Point3d etop = BevAPI.Point3d(lbot.EndPoint);

            Genamo.Vector3d v1 = new Genamo.Vector3d(sbot, stop);
            Genamo.Vector3d v2 = new Genamo.Vector3d(ebot, etop);

            List<Point3D> newtop = new List<Point3D>();
            List<Point3D> newbot = new List<Point3D>();

            Segment3D l3d = null;
            // On straight segments the bottom curve is the top curve shifted by the current start
            // offset v1. On curved segments the offset is blended from v1 to v2 by arc length.
            // After a curved segment v1 becomes v2, so the following straight segments keep the
            // end offset.
            foreach (ICurve c in ltop.curves)
            {
                if (c.IsLinear(0.1, out l3d))
                {
                    Genamo.Point3d tpt = BevAPI.Point3d(c.StartPoint);
                    Genamo.Point3d bpt = tpt + v1;
                    newtop.Add(BevAPI.Point3D(tpt));
                    newbot.Add(BevAPI.Point3D(bpt));

                    tpt = BevAPI.Point3d(c.EndPoint);
                    bpt = tpt + v1;
                    newtop.Add(BevAPI.Point3D(tpt));
                    newbot.Add(BevAPI.Point3D(bpt));
                }
                else
                {
                    List<Point3D> pts = BevAPI.FlattenICurve(c,0.1);
                    double totlen = new LinearPath(pts).Length();
                    double currlen = 0;
                    for (int i = 0; i < pts.Count; i++)
                    {
                        if (i > 0)
                        {
                            currlen += pts[i-1].DistanceTo(pts[i]);
                        }
                        double dista = currlen / totlen;
                        Genamo.Vector3d v = v1.Interpolate(v2, dista);

                        Genamo.Point3d tpt = BevAPI.Point3d(pts[i]);
                        Genamo.Point3d bpt = tpt + v;

                        newtop.Add(BevAPI.Point3D(tpt));
                        newbot.Add(BevAPI.Point3D(bpt));
                    }
                    v1 = v2;
                }
            }
            LinearPath lptop = new LinearPath(newtop);
            ltop = new CompCurve(lptop, 0.001);
            LinearPath lpbot = new LinearPath(newbot);
            return new CompCurve(lpbot, 0.001);
        }

        /// <summary>
        /// Corveret the two subcurves to line segments
        /// </summary>
        /// <param name="c1">Subcurve1</param>
        /// <param name="c2">Subcurve2</param>
        /// <returns>Combines both subcurves to line segements</returns>
        private List<Line> CalcLines(CompCurve c1, CompCurve c2)
        {
            List<Line> res = new List<Line>();
            List<KeyValuePair<Point3D, double>> pts1 = c1.Flatten(0.01);                    //0.01
            List<KeyValuePair<Point3D, double>> pts2 = c2.Flatten(0.01);                    //0.01
            LinkedList<KeyValuePair<double, Line>> pars = new LinkedList<KeyValuePair<double, Line>>();
            // The line list is seeded with the parameter-0 and parameter-1 end lines. Flatten then
            // inserts lines between them in parameter order, so the linked list stays sorted.
            pars.AddFirst(new KeyValuePair<double, Line>(0, new Line(c1.StartPoint, c2.StartPoint)));
            pars.AddLast(new KeyValuePair<double, Line>(1, new Line(c1.EndPoint, c2.EndPoint)));
            Flatten(c1, c2, pars, pts1, pts2, pars.First, pars.Last, 0.01);                 //0.01
            List<double> sols = new List<double>();
            foreach (KeyValuePair<double, Line> kv in pars)
            {
                sols.Add(kv.Key);
            }
            sols.Sort();
            // Parameters closer than 1e-6 are merged, which avoids duplicate, zero-spaced tool
            // lines.
            sols = BevAPI.Unique(sols, 0.000001);
            foreach (double d in sols)
            {
                res.Add(new Line(c1.Eval(d), c2.Eval(d)));
            }
            //positions with no length
            int last = -1;
            for (int i = 0; i < res.Count; i++)
            {
                if (res[i].Length() < 0.0001)                                       //0.0001
                {
                    for (int j = i + 1; j < res.Count; j++)
                    {
                        if (res[j].Length() >= 0.0001)                             //0.0001
                        {
                            last = j;
                            break;
                        }
                    }
                    if (last >= 0)
                    {
                        Vector3D v = new Vector3D(res[last].StartPoint, res[last].EndPoint);
                        res[i].EndPoint = res[i].StartPoint + v;
                    }
                }
                else
                {
                    last = i;
                }
            }
            return res;
        }

        /// <summary>
        /// Loop after each corner, extend to correct tilt but stay within curve if possible
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="pars"></param>
        /// <param name="pts1"></param>
        /// <param name="pts2"></param>
        /// <param name="first"></param>
        /// <param name="last"></param>
        /// <param name="acc"></param>
        private void Flatten(CompCurve c1, CompCurve c2, LinkedList<KeyValuePair<double, Line>> pars, List<KeyValuePair<Point3D, double>> pts1, List<KeyValuePair<Point3D, double>> pts2, LinkedListNode<KeyValuePair<double, Line>> first, LinkedListNode<KeyValuePair<double, Line>> last, double acc)
        {
            // This is a recursive chord subdivision over the shared parameter range [left, right].
            // It measures how far each flattened curve point lies from the chord between the
            // bounding lines' ends on the same curve. It splits at the worse point and recurses on
            // both halves until both errors are within acc.
            double left = first.Value.Key;
            double right = last.Value.Key;
            Point3D p11 = first.Value.Value.StartPoint;
            Point3D p12 = last.Value.Value.StartPoint;
            Point3D p21 = first.Value.Value.EndPoint;
            Point3D p22 = last.Value.Value.EndPoint;
            double err1, err2;
            int i1 = GetMaxError(pts1, p11, p12, left, right, out err1);
            int i2 = GetMaxError(pts2, p21, p22, left, right, out err2);
            // This is the termination rule. When GetMaxError finds no sample strictly inside the
            // interval, it reports an error of 0, so intervals with no samples always stop here.
            if (err1 <= acc && err2 <= acc) { return; }
            // Splitting at the sample with the larger error adds a tool line at that exact curve
            // parameter on both curves. The top and bottom therefore always stay at equal
            // parameters.
            if (err1 > err2)
            {
                //split on max error c1
                double dpar = pts1[i1].Value;
                // AddAfter(first) places the new node between first and last, which keeps the list
                // ordered by parameter.
                LinkedListNode<KeyValuePair<double, Line>> addednode = pars.AddAfter(first, new KeyValuePair<double, Line>(dpar, new Line(c1.Eval(dpar), c2.Eval(dpar))));
                Flatten(c1, c2, pars, pts1, pts2, first, addednode, acc);
                Flatten(c1, c2, pars, pts1, pts2, addednode, last, acc);
            }
            else
            {
                //split on max error c2
                double dpar = pts2[i2].Value;
                LinkedListNode<KeyValuePair<double, Line>> addednode = pars.AddAfter(first, new KeyValuePair<double, Line>(dpar, new Line(c1.Eval(dpar), c2.Eval(dpar))));
                Flatten(c1, c2, pars, pts1, pts2, first, addednode, acc);
                Flatten(c1, c2, pars, pts1, pts2, addednode, last, acc);
            }
        }

        /// <summary>
        /// Get maximal error in the distance between points 
        /// </summary>
        /// <param name="ptpars">Point to process</param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="err">Error of all points</param>
        /// <returns></returns>
        private int GetMaxError(List<KeyValuePair<Point3D, double>> ptpars, Point3D p1, Point3D p2, double left, double right, out double err)
        {
            int index = -1;
            double dist1 = 0;
            for (int i = 0; i < ptpars.Count; i++)
            {
                // Only samples strictly between the bounding parameters count. The end samples
                // coincide with the chord ends and would otherwise give a zero error that is never
                // useful.
                if (ptpars[i].Value <= left) { continue; }
                if (ptpars[i].Value >= right) { continue; }
                double dist2 = BevAPI.DistanceLinePoint(p1, p2, ptpars[i].Key);
                // The index stays -1 and err stays 0 when no sample lies in range or all samples
                // lie on the chord.
                if (dist2 > dist1)
                {
                    dist1 = dist2;
                    index = i;
                }
            }
            err = dist1;
            return index;
        }

        /// <summary>
        /// Add arc between two sub curves at the corner usign the min radius for corver
        /// </summary>
        /// <param name="c1">Curve with micro loop</param>
        /// <param name="c2">Curve with micro loop</param>
        /// <param name="biarc"></param>
        /// <param name="minradius"></param>
        /// <returns>1 arc curve between corner</returns>
        private CompCurve AddArc(CompCurve c1, CompCurve c2, bool biarc = false, double minradius = 0)
        {
            Vector3D v1 = c1.EndTangent();
            Vector3D v2 = c2.StartTangent();
            Genamo.Point3d p1 = new Genamo.Point3d(c1.EndPoint.X, c1.EndPoint.Y, c1.EndPoint.Z);
            Genamo.Point3d p2 = new Genamo.Point3d(c2.StartPoint.X, c2.StartPoint.Y, c2.StartPoint.Z);
            Genamo.Vector3d gv1 = new Genamo.Vector3d(v1.X, v1.Y, v1.Z);
            Genamo.Vector3d gv2 = new Genamo.Vector3d(v2.X, v2.Y, v2.Z);
            // Both tangents are normalised, so the offset lengths below are true distances.
            gv1.Normalize();
            gv2.Normalize();
            CompCurve res = new CompCurve(0.001);

            if (biarc)
            {
                Genamo.Arc3d arc1, arc2;
                Genamo.Calc.Biarc(p1, gv1, p2, gv2, out arc1, out arc2);
                if (arc1 != null)
                {
                    Arc gline = (Arc)BevAPI.Arc3dToEntity(arc1);
                    res.Add(gline);
                }
                if (arc2 != null)
                {
                    Arc gline = (Arc)BevAPI.Arc3dToEntity(arc2);
                    res.Add(gline);
                }
                return res;
            }

            // gv1 points forward out of c1's end, and gv2 is flipped to point backward out of c2's
            // start. Both offset lines therefore run from the curve ends toward the point where
            // the two tangent lines come closest.
            gv2 = -gv2;

            //compute closest segments
            Segment3D seg1 = new Segment3D(c1.EndPoint, c1.EndPoint + v1);
            Segment3D seg2 = new Segment3D(c2.StartPoint, c2.StartPoint + v2);
            // The closest pair of points between the two tangent lines approximates where the
            // tangents meet. When no closest segment is returned, for example with parallel
            // tangents, the midpoints of the two unit tangent segments are used instead.
            Segment3D seg = BevAPI.ClosestSegment(seg1, seg2);
            if (seg == null)
            {
                seg = new Segment3D(seg1.MidPoint, seg2.MidPoint);
            }

            //calcualte distances
            Genamo.Point3d p3 = BevAPI.Point3d(seg.MidPoint);
            double dist1 = p3.Distance(p1);
            double dist2 = p3.Distance(p2);
            // d0 is the tangent length from the meeting point. Using the larger of the two
            // distances means one end needs no offset and the other is pushed out until both ends
            // are equally far from the meeting point, which a tangent arc requires.
            double d0 = Math.Max(dist1, dist2);
            if (d0 <= 0)
            {
                return new CompCurve(0.001);
            }

            //take max distances and modify by angle to ensure min radius is met
            double maxangle = gv1.Angle(gv2);
            // A circle tangent to both lines at distance d from their meeting point has radius
            // d·tan(θ/2). Forcing d0 ≥ MinRadius/tan(θ/2) therefore keeps the radius at or above
            // MinRadius. Example: MinRadius 2 and θ = 90° give tan 45° = 1, so d0 ≥ 2. A θ of 0
            // makes this term infinite.
            d0 = Math.Max(d0, MinRadius / Math.Tan(maxangle * 0.5));

            //calculate arc based on offsets
            double offlen1 = d0 - dist1;
            double offlen2 = d0 - dist2;
            Genamo.Line3d LineOff1 = new Genamo.Line3d(p1, p1 + gv1 * offlen1);
            Genamo.Line3d LineOff2 = new Genamo.Line3d(p2, p2 + gv2 * offlen2);
            p1 = LineOff1.End;
            p2 = LineOff2.End;
            // The arc starts tangent to gv1 at the pushed-out end of c1 and ends at the pushed-out
            // start of c2.
            Genamo.Arc3d arc = new Genamo.Arc3d(p1, p2, gv1);
            //curve v1 tangent,v2 tangent, arc
            if (LineOff1.Length > 0)
            {
                Line gline = new Line(LineOff1.Start.x, LineOff1.Start.y, LineOff1.Start.z, LineOff1.End.x, LineOff1.End.y, LineOff1.End.z);
                res.Add(gline);
            }
            res.Add((Arc)BevAPI.Arc3dToEntity(arc));
            if (LineOff2.Length > 0)
            {
                // The second line is stored reversed, from the pushed-out point back to c2's
                // start, so the whole loop runs continuously from c1's end to c2's start.
                Line gline = new Line(LineOff2.End.x, LineOff2.End.y, LineOff2.End.z, LineOff2.Start.x, LineOff2.Start.y, LineOff2.Start.z);
                res.Add(gline);
            }
            return res;
        }

        /// <summary>
        /// Search for corners to make tilting consistant, it then inserts points which increase the tilt to so close corners maintiain correct tilt, it returns a list of new sub curves with new corners without 
        /// </summary>
        /// <param name="subcurves">Old sub curves with corners</param>
        /// <param name="origindex">Origin index for subcurve</param>
        /// <returns>New sub curves with new corners without</returns>
        /// <remarks>FUTURE << create the corner before as a ramp in two axis ie v1; next=v2 ... next = -v1, next = -v2 and therefore corner has no effect on prev and next</remarks>
        private List<KeyValuePair<CompCurve, CompCurve>> FixCorners2(List<KeyValuePair<CompCurve, CompCurve>> subcurves, List<int> origindex)
        {
            //initial no change handling
            if (subcurves.Count < 2)
            {
                // A single subcurve has no corners. It passes through unchanged, and one origindex
                // entry keeps the lists aligned.
                origindex.Add(0);
                return subcurves;
            }

            //load tool/material setting
            Machine2 machine;
            Material2 material;

            CamAPI.GetMatMacOrDefault(out material, out machine);

            //create new sub curves
            List<KeyValuePair<CompCurve, CompCurve>> newsubcurves = new List<KeyValuePair<CompCurve, CompCurve>>();
            // Each pass looks at the junction between subcurve i-1 and subcurve i. A modified
            // subcurve i is written back into subcurves[i], so the next pass starts from the
            // trimmed or extended version.
            for (int i = 1; i < subcurves.Count; i++) //for each remaining subcurve
            {
                //take out subcurves into temp vars
                CompCurve c1 = subcurves[i - 1].Key;
                CompCurve c2 = subcurves[i].Key;
                CompCurve b1 = subcurves[i - 1].Value;
                CompCurve b2 = subcurves[i].Value;
                Curve hline = null;

                bool addnew = true;

                //if tilt is high enough smooth out corner
                double tiltBetween = GetTilt(c1.EndPoint, b1.EndPoint);
                // A corner counts as inside if either the top or the bottom turns toward the kerf
                // side. A loop is only considered when neither does.
                bool ic1 = IsInsideCorner(c1, c2, Kerf == KerfType.Right);
                bool ic2 = IsInsideCorner(b1, b2, Kerf == KerfType.Right);
                bool cornerOut = !ic1 && !ic2;
                double angle = OutsideTurnAngle(c1, c2) * BevAPI.RadToDeg;
                bool applyLoop = false;
                double tiltBetweenMin = LoopsTilt;
                // Loops are applied only at outside corners that are tilted at least LoopsTilt and
                // turn by more than LoopsAngle degrees.
                if (tiltBetween >= tiltBetweenMin && (cornerOut && angle > LoopsAngle))
                {
                    applyLoop = true;
                }
                // Corners below LoopsTilt are never altered. Above it, a corner is reshaped when
                // the head limit is exceeded or a loop is requested. The non-short-circuit | means
                // both sides are always evaluated.
                if ((tiltBetween >= tiltBetweenMin) && (!TiltValid(c1.EndPoint, b1.EndPoint, HeadMaxTilt) | applyLoop))
                {
                    if (ic1 | ic2)
                    {
                        //if inside corner i.e. tilt within tool radius left = within to right towards top wider than bottom
                        hline = GetInnerCurve(c1, c2, b1, 20, true);
                        if (hline != null)
                        {
                            // The top curves are trimmed back to where the inner curve starts and
                            // ends, so the replacement joins them without overlap.
                            c1 = c1.Split(c1.Param(hline.StartPoint))[0];
                            c2 = c2.Split(c2.Param(hline.EndPoint))[1];
                            subcurves[i] = new KeyValuePair<CompCurve, CompCurve>(c2,b2);

                            newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(c1, b1));
                            CompCurve newc1 = new CompCurve(hline, 0.001);
                            // The bottom of the inserted piece collapses to the single corner
                            // point, so the tool pivots around it while the top sweeps along
                            // hline.
                            CompCurve newc2 = new CompCurve(b1.EndPoint, 0.001);
                            newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(newc1, newc2));

                            // Two entries are added because two pairs were added: the trimmed
                            // curve and the pivot piece.
                            origindex.Add(i - 1);
                            origindex.Add(i - 1);
                            addnew = false;
                        }
                        else
                        {
                            hline = GetInnerCurve(b1, b2, c1, 20, false);
                            if (hline != null)
                            {
                                b1 = b1.Split(b1.Param(hline.StartPoint))[0];
                                b2 = b2.Split(b2.Param(hline.EndPoint))[1];
                                subcurves[i] = new KeyValuePair<CompCurve, CompCurve>(c2, b2);

                                newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(c1, b1));
                                CompCurve newc1 = new CompCurve(c1.EndPoint, 0.001);
                                CompCurve newc2 = new CompCurve(hline, 0.001);
                                newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(newc1, newc2));

                                origindex.Add(i - 1);
                                origindex.Add(i - 1);
                                addnew = false;
                            }
                        }
                    }
                    else if (cornerOut & applyLoop)
                    {
                        //if outside corner
                        CompCurve c1a, c1b, b1a, b1b;
                        bool extend = false, extend2 = false, extend3 = false, extend4 = false;

                        if (!LoopsMinimal)
                        {
                            // At a near-vertical junction (tilt at most 0.01°) the perpendicular
                            // foot can sit at the curve end. Five tool diameters is then passed as
                            // the minimum extension, so the loop still has length.
                            if (tiltBetween > 0.01)
                            {
                                extend = ExtendLoopMax(c1, b1.EndPoint, true, out c1a);
                                extend2 = ExtendLoopMax(c2, b1.EndPoint, false, out c1b);
                                extend3 = ExtendLoopMax(b1, c1.EndPoint, true, out b1a);
                                extend4 = ExtendLoopMax(b2, c1.EndPoint, false, out b1b);
                            }
                            else
                            {
                                extend = ExtendLoopMax(c1, b1.EndPoint, true, out c1a, machine.ToolDiameter * 5);
                                extend2 = ExtendLoopMax(c2, b1.EndPoint, false, out c1b, machine.ToolDiameter * 5);
                                extend3 = ExtendLoopMax(b1, c1.EndPoint, true, out b1a, machine.ToolDiameter * 5);
                                extend4 = ExtendLoopMax(b2, c1.EndPoint, false, out b1b, machine.ToolDiameter * 5);
                            }
                        }
                        else
                        {
                            // Minimal loops extend only until the tilt reaches the smaller of the
                            // head limit and the current tilt.
                            extend = ExtendLoop(c1, b1.EndPoint, true, Math.Min(HeadMaxTilt, tiltBetween), out c1a);
                            extend2 = ExtendLoop(c2, b1.EndPoint, false, Math.Min(HeadMaxTilt, tiltBetween), out c1b);
                            extend3 = ExtendLoop(b1, c1.EndPoint, true, Math.Min(HeadMaxTilt, tiltBetween), out b1a);
                            extend4 = ExtendLoop(b2, c1.EndPoint, false, Math.Min(HeadMaxTilt, tiltBetween), out b1b);
                        }

                        if (extend)
                        {
                            c1 = c1a;
                        }
                        if (extend2)
                        {
                            c2 = c1b;
                        }
                        if (extend3)
                        {
                            b1 = b1a;
                        }
                        if (extend4)
                        {
                            b2 = b1b;
                        }

                        // An extension that succeeded on any curve extends all four by one tool
                        // diameter, so the top and bottom stay the same kind of shape.
                        if (extend | extend2 | extend3 | extend4)
                        {
                            //extend for tool diameter to ensure workpeice is cut
                            c1 = ExtendCurve(c1, ToolDiam, true);
                            c2 = ExtendCurve(c2, ToolDiam, false);
                            b1 = ExtendCurve(b1, ToolDiam, true);
                            b2 = ExtendCurve(b2, ToolDiam, false);
                        }

                        subcurves[i] = new KeyValuePair<CompCurve, CompCurve>(c2, b2);
                        newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(c1, b1));

                        // Only one pair is added here. The extended next subcurve is written back
                        // into subcurves[i] and is emitted on a later pass.
                        origindex.Add(i - 1);
                        addnew = false;
                    }
                }

                if (addnew)
                {
                    newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(c1, b1));
                    origindex.Add(i - 1);
                }

                //add remaining last subcurve if nessasary
                if (i == subcurves.Count - 1)
                {
                    newsubcurves.Add(new KeyValuePair<CompCurve, CompCurve>(c2, b2));
                    origindex.Add(i);
                }
            }
            return newsubcurves;
        }

        /// <summary>
        /// Extends a given curve by required dist
        /// </summary>
        /// <param name="c">Curve to extend</param>
        /// <param name="dist">Distance to extend curve by</param>
        /// <param name="forward">Forward of backward</param>
        /// <returns>New extended curve</returns>
        private CompCurve ExtendCurve(CompCurve c, double dist, bool forward)
        {
            // The extension follows the end tangent going forward, or runs backward along the
            // start tangent, and has exactly dist length.
            Vector3D v1 = forward ? c.EndTangent() : c.StartTangent();
            Point3D init = forward ? (Point3D)c.EndPoint.Clone() : (Point3D)c.StartPoint.Clone();
            v1.Length = dist;
            Line l = forward ? new Line(init, init + v1) : new Line(init - v1, init);
            if (forward)
            {
                CompCurve res = new CompCurve(c);
                res.Add(new CompCurve(l, 0.001));
                return res;
            }
            else
            {
                CompCurve res = new CompCurve(l, 0.001);
                res.Add(new CompCurve(c));
                return res;
            }
        }

        /// <summary>
        /// Extend curve by forward or backward curve until another curve below it or at the corner in that direction if nto available. Generates a tilt area
        /// </summary>
        /// <param name="c">Curve to enquire and extend</param>
        /// <param name="bpt">Point to interesct</param>
        /// <param name="forward">Go forward or backward</param>
        /// <param name="tc1">New curve with extension</param>
        /// <param name="minlength">Min distance to extension up number</param>
        /// <returns>True=Extension back to lower point earlier on curve, Fasle=extended couldnt find solution</returns>
        private bool ExtendLoopMax(CompCurve c, Point3D bpt, bool forward, out CompCurve tc1, double minlength = 0)
        {
            tc1 = null;
            Vector3D v1 = forward ? c.EndTangent() : c.StartTangent();
            Segment3D seg = forward ? new Segment3D((Point3D)c.EndPoint.Clone(), c.EndPoint + v1) : new Segment3D((Point3D)c.StartPoint.Clone(), c.StartPoint - v1);

            Genamo.Line3d newline = new Genamo.Line3d(seg.P0.X, seg.P0.Y, seg.P0.Z, seg.P1.X, seg.P1.Y, seg.P1.Z);
            if (newline.Length <= 0)
            {
                return false;
            }
            // The extension runs along the tangent to the foot of the perpendicular from bpt.
            // Lines where the foot lies at or behind the curve end are rejected by par > 0.
            Genamo.Point3d cpt = newline.ClosestPointInfinite(new Genamo.Point3d(bpt.X, bpt.Y, bpt.Z));
            double par = newline.Param(cpt);
            // The fallback is used only when the foot lands exactly on the start and a minimum was
            // given. The extension then has length minlength.
            if (Genamo.Calc.Equals(par, 0) && minlength > 0)
            {
                cpt = newline.Start + newline.Direction * minlength;
                par = newline.Param(cpt);
            }
            if (par > 0)
            {
                Line l = forward ? new Line(seg.P0, new Point3D(cpt.x, cpt.y, cpt.z)) : new Line(new Point3D(cpt.x, cpt.y, cpt.z), seg.P0);
                if (forward)
                {
                    tc1 = new CompCurve(c);
                    tc1.Add(new CompCurve(l, 0.001));
                    return true;
                }
                else
                {
                    tc1 = new CompCurve(l, 0.001);
                    tc1.Add(c);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Extend curve by forward or backward curve until another curve below it or at the corner in that direction if nto available. Generates a tilt area
        /// </summary>
        /// <param name="c">Curve to enquire and extend</param>
        /// <param name="bpt">Point to interesct</param>
        /// <param name="forward">Go forward or backward</param>
        /// <param name="maxtilt">Max tilt angle to extend to</param>
        /// <param name="tc1">New curve with extension</param>
        /// <returns>True=Extension back to lower point earlier on curve, Fasle=extended couldnt find solution</returns>
        private bool ExtendLoop(CompCurve c, Point3D bpt, bool forward, double maxtilt, out CompCurve tc1)
        {
            tc1 = null;
            Vector3D v1 = forward ? c.EndTangent() : c.StartTangent();
            Segment3D seg = forward ? new Segment3D((Point3D)c.EndPoint.Clone(), c.EndPoint + v1) : new Segment3D((Point3D)c.StartPoint.Clone(), c.StartPoint - v1);

            Genamo.Line3d newline = new Genamo.Line3d(seg.P0.X, seg.P0.Y, seg.P0.Z, seg.P1.X, seg.P1.Y, seg.P1.Z);
            double i1, i2, i3;
            // The cone is centred at bpt with half-angle maxtilt − 0.1°. That small margin keeps
            // the reached point just inside the limit. The nearest crossing ahead of the curve end
            // (t > 0) is used.
            if (IntersectLineCone(newline, new Genamo.Point3d(bpt.X, bpt.Y, bpt.Z), (maxtilt - 0.1) * BevAPI.DegToRad, out i1, out i2) && GetSmallestLargerThanZero(i1, i2, out i3))
            {
                //found item
                Genamo.Point3d npt = newline.Eval(i3);
                Line l = forward ? new Line(seg.P0, new Point3D(npt.x, npt.y, npt.z)) : new Line(new Point3D(npt.x, npt.y, npt.z), seg.P0);
                if (forward)
                {
                    tc1 = new CompCurve(c);
                    tc1.Add(new CompCurve(l, 0.001));
                    return true;
                }
                else
                {
                    tc1 = new CompCurve(l, 0.001);
                    tc1.Add(c);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Find intersection between a vertical cone and a line which is located at the cone vertex
        /// </summary>
        /// <param name="line">Line touching at vertex</param>
        /// <param name="coneVertex">Present If coneVertex=new Point3d(0,0,0)</param>
        /// <param name="coneAngle">Half Angle of cone in radians</param>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns>First intersection of line and parameters</returns>
        private bool IntersectLineCone(Genamo.Line3d line, Genamo.Point3d coneVertex, double coneAngle, out double t1, out double t2)
        {
            double a = line.End.X - line.Start.X;
            double b = line.End.Y - line.Start.Y;
            double c = line.End.Z - line.Start.Z;
            double x1 = line.Start.X - coneVertex.X;
            double y1 = line.Start.Y - coneVertex.Y;
            double z1 = line.Start.Z - coneVertex.Z;
            double alpha = Math.Tan(coneAngle);
            // Substituting P = Start + t·(End − Start) into x² + y² = tan²(α)·z², relative to the
            // vertex, gives the quadratic eq_a·t² + eq_b·t + eq_c = 0. The cone axis is vertical.
            double eq_a = (b * b + a * a - (alpha * alpha) * (c * c));
            double eq_b = (2 * (y1) * b + 2 * (x1) * a - 2 * (z1) * alpha * alpha * c);
            double eq_c = ((y1) * (y1) + (x1) * (x1) - (alpha * alpha) * (z1) * (z1));
            List<double> t_arr = new List<double>();
            int sln = Genamo.Calc.SolveQuadric(eq_a, eq_b,
                                    eq_c, t_arr, 0.0001);

            // With no real root both outputs are 0, and GetSmallestLargerThanZero then rejects
            // them.
            if (sln == 0)
            {
                t1 = t2 = 0;
            }
            else if (sln == 1)
            {
                t1 = t_arr[0];
                t2 = t_arr[0];
            }
            else // sln = 2
            {
                t1 = t_arr[0];
                t2 = t_arr[1];
            }
            return (sln != 0);
        }

        /// <summary>
        /// Solves quadric answer for line/cone intersection
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <param name="t">Smallest larger than zero</param>
        /// <returns></returns>
        private bool GetSmallestLargerThanZero(double t1, double t2, out double t)
        {
            // Roots at or below zero lie behind the curve end and are ignored.
            if (t1 > 0)
            {
                if (t2 > 0)
                {
                    t = Math.Min(t1, t2);
                }
                else
                {
                    t = t1;
                }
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
        /// Search insignificant areas of entire path and move corners to make consistant tilt, this fixes near vertical machining issue where toolradius is wider than small
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="c"></param>
        /// <param name="cnt"></param>
        /// <param name="top"></param>
        /// <returns></returns>
        private Curve GetInnerCurve(CompCurve c1, CompCurve c2, CompCurve c, int cnt, bool top)
        {
            // Both boundary points are sought with the limit reduced by 0.1°, so the reshaped span
            // stays inside HeadMaxTilt.
            Point3D p1 = FindValidTilt(c1, HeadMaxTilt - 0.1, c.EndPoint, true, top);
            Point3D p2 = FindValidTilt(c2, HeadMaxTilt - 0.1, c.EndPoint, false, top);
            if (p1 != null && p2 != null)
            {
                Line line1 = new Line(p1, c.EndPoint);
                Line line2 = new Line(p2, c.EndPoint);
                Vector3D v1 = (Vector3D)line1.EndTangent.Clone();
                Vector3D v2 = (Vector3D)line2.EndTangent.Clone();
                v1.Normalize();
                v2.Normalize();
                v1.Negate();
                v2.Negate();
                // These are the tilt angles of the two boundary lines, measured from vertical at
                // the corner point.
                double a1 = Vector3D.AngleBetween(Vector3D.AxisZ, v1);
                double a2 = Vector3D.AngleBetween(Vector3D.AxisZ, v2);
                Line lineinterp = new Line(p1, p2);

                //try to do 100% changes as smaller angle changes
                List<Point3D> newline = new List<Point3D>();
                // cnt+1 samples blend the position, the tilt angle and the line length linearly
                // from line1 to line2. Each sample lies in the vertical plane through the corner
                // and the interpolated point. With cnt 20, each step is 5%.
                for (int i = 0; i <= cnt; i++)
                {
                    double par = lineinterp.Domain.ParameterAt(((double)i) / cnt);
                    Point3D po = lineinterp.PointAt(par);
                    Plane pln = new Plane(c.EndPoint, c.EndPoint + Vector3D.AxisZ, po);
                    Line line3d = new Line(c.EndPoint, c.EndPoint + Vector3D.AxisZ);
                    double a = (a1) + (a2 - a1) * ((double)i) / cnt;
                    line3d.Rotate(a, pln.AxisZ, line3d.StartPoint);
                    double len = line1.Length() + (line2.Length() - line1.Length()) * ((double)i) / cnt;
                    Vector3D v = (Vector3D)line3d.StartTangent.Clone();
                    v.Length = len;
                    line3d.EndPoint = line3d.StartPoint + v;
                    newline.Add(line3d.EndPoint);
                }
                //interpolates
                Curve res = Curve.GlobalInterpolation(newline, 3);
                return res;
            }
            return null;
        }

        /// <summary>
        /// Move points to make tilt and visa versa in neighbouring curves, it starts at the end, halfway, uses a small value to increment left and right
        /// </summary>
        /// <param name="c">Subcurve</param>
        /// <param name="headMaxTilt">2xTilt as each head can tilt the same way</param>
        /// <param name="bp">Point to reference</param>
        /// <param name="forward">If its on c1</param>
        /// <param name="top">If its on the top curve or the bottom curve</param>
        /// <returns></returns>
        private Point3D FindValidTilt(CompCurve c, double headMaxTilt, Point3D bp, bool forward, bool top)
        {
            Point3D tpt = c.ClosestPointTo(bp);
            // If even the closest point breaks the limit, no valid span exists on this curve. The
            // argument order depends on whether the moving point is on the top or the bottom.
            if ((top && !TiltValid(tpt, bp, headMaxTilt)) || ((!top && !TiltValid(bp, tpt, headMaxTilt))))
            {
                return null;
            }
            if (forward)
            {
                // The search walks in 0.01 parameter steps away from the closest point, toward the
                // end when forward and toward the start otherwise. It keeps the last point that
                // still satisfies the limit.
                for (double d = c.Param(tpt); d < 1.0; d += 0.01)
                {
                    Point3D tpt2 = c.Eval(d);
                    if ((top && !TiltValid(tpt2, bp, headMaxTilt)) || ((!top && !TiltValid(bp, tpt2, headMaxTilt))))
                    {
                        break;
                    }
                    tpt = tpt2;
                }
            }
            else
            {
                for (double d = c.Param(tpt); d > 0; d -= 0.01)
                {
                    Point3D tpt2 = c.Eval(d);
                    if ((top && !TiltValid(tpt2, bp, headMaxTilt)) || ((!top && !TiltValid(bp, tpt2, headMaxTilt))))
                    {
                        break;
                    }
                    tpt = tpt2;
                }
            }
            return tpt;
        }

        /// <summary>
        /// Get the tilt angle between to points
        /// </summary>
        /// <param name="p1">Point 1</param>
        /// <param name="p2">Point 2</param>
        /// <returns>Tilt angle between points</returns>
        private double GetTilt(Point3D p1, Point3D p2)
        {
            // The angle is measured between vertical and the reversed p1→p2 vector, in degrees.
            // For example, p2 directly below p1 gives 0°.
            Vector3D v = new Vector3D(p1, p2);
            v.Normalize();
            v.Negate();
            return Vector3D.AngleBetween(Vector3D.AxisZ, v) * BevAPI.RadToDeg;
        }

        /// <summary>
        /// Check tilt against max tilt(generally max*2 as each head can tilt the same way in same plane)
        /// </summary>
        /// <param name="p1">First Point</param>
        /// <param name="p2">Second Point</param>
        /// <param name="headMaxTilt">Max Tilt before limit</param>
        /// <returns></returns>
        private bool TiltValid(Point3D p1, Point3D p2, double headMaxTilt)
        {
            // A 0.01° tolerance lets tilts equal to the limit pass.
            return GetTilt(p1, p2) < headMaxTilt + 0.01;
        }

        /// <summary>
        /// Factors in side of corner
        /// </summary>
        /// <param name="c1">Subcurve 1</param>
        /// <param name="c2">Subcurve 2</param>
        /// <param name="toolOnRight">Is toolpoint origin on the right hand side of the tool?</param>
        /// <returns>Point is inside corner?</returns>
        private bool IsInsideCorner(CompCurve c1, CompCurve c2, bool toolOnRight)
        {
            Vector3D v1 = c1.EndTangent();
            Vector3D v2 = c2.StartTangent();
            Vector3D z = Vector3D.Cross(v1, v2);
            // The sign of the cross product's Z gives the turn direction in plan view. A turn
            // toward the kerf side is inside. Zero, meaning straight or degenerate tangents, is
            // never inside.
            return (z.Z < 0 & toolOnRight) || (z.Z > 0 & !toolOnRight);
        }

        /// <summary>
        /// Calculate angle between curves vectors / if no length return zero
        /// </summary>
        /// <param name="c1">Curve 1</param>
        /// <param name="c2">Curve 2</param>
        /// <returns>Angle between curves vectors / if no length return zero</returns>
        private double OutsideTurnAngle(CompCurve c1, CompCurve c2)
        {
            Vector3D v1 = (Vector3D)c1.EndTangent().Clone();
            Vector3D v2 = (Vector3D)c2.StartTangent().Clone();
            if (v1.Normalize() && v2.Normalize())
            {
                // The result is in radians. The caller converts it to degrees.
                return Vector3D.AngleBetween(v1, v2);
            }
            return 0;
        }
    }
}
