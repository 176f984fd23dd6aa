/*
 * Cuts a tool path block's top and bottom curves into matching pieces and turns those pieces into
 * ruled lines; it also reads and edits the lead-in and lead-out. Subdivide and SubdivideTop cut
 * the curves between consecutive connection vectors. ExtractSubCurve and ExtractSubCurveTop then
 * split the pieces at quality-interval boundaries and keep only the run that starts at SubCurve's
 * start point and is SubCurve's length plus any overcut, wrapping round a closed TopCurve.
 * AutoSubdivide samples each piece pair evenly into top-to-bottom lines. CalculateTop places top
 * points by chord error, bend angle and tool tilt, then passes each piece to CalcLines. The linked
 * lists of parameter nodes are shared by the recursive and iterative refiners, which insert nodes
 * in place.
 */
using devDept.Eyeshot.Translators;
using DALVEREX.Genamo;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using System.Windows.Media;
using CaldeRo;


namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : devDept.Eyeshot.Block
    {
        /// <summary>
        /// Recursively refines the span between nodes first and last so that chords on both curves
        /// stay within acc. pts1 and pts2 are dense samples of c1 and c2, each paired with its
        /// parameter. When either side is off by more than acc, a node is inserted at the parameter
        /// of the worst sample on the side with the larger error. On a tie the c2 side is used.
        /// Each new node holds the line from c1 to c2 at that parameter. Both halves are then
        /// refined.
        /// </summary>
        private void Flatten(CompCurve c1, CompCurve c2, LinkedList<KeyValuePair<double, Line>> pars, List<KeyValuePair<Point3D, double>> pts1, List<KeyValuePair<Point3D, double>> pts2, LinkedListNode<KeyValuePair<double, Line>> first, LinkedListNode<KeyValuePair<double, Line>> last, double acc)
        {
            double left = first.Value.Key;
            double right = last.Value.Key;
            Point3D firstStart = first.Value.Value.StartPoint;
            Point3D lastStart = last.Value.Value.StartPoint;
            Point3D firstEnd = first.Value.Value.EndPoint;
            Point3D lastEnd = last.Value.Value.EndPoint;
            double err1;
            int maxError1 = GetMaxError(pts1, firstStart, lastStart, left, right, out err1);
            double err2;
            int maxError2 = GetMaxError(pts2, firstEnd, lastEnd, left, right, out err2);
            // Stops only when both sides are within tolerance. An error of exactly acc counts as
            // within.
            if (!(err1 > acc) && !(err2 > acc))
            {
                return;
            }
            if (err1 > err2)
            {
                double par1 = pts1[maxError1].Value;
                // The new parameter lies strictly between left and right, so each half is a
                // smaller open interval and that sample is never picked again.
                LinkedListNode<KeyValuePair<double, Line>> mid1 = pars.AddAfter(first, new KeyValuePair<double, Line>(par1, new Line(c1.Eval(par1), c2.Eval(par1))));
                Flatten(c1, c2, pars, pts1, pts2, first, mid1, acc);
                Flatten(c1, c2, pars, pts1, pts2, mid1, last, acc);
            }
            else
            {
                double par2 = pts2[maxError2].Value;
                LinkedListNode<KeyValuePair<double, Line>> mid2 = pars.AddAfter(first, new KeyValuePair<double, Line>(par2, new Line(c1.Eval(par2), c2.Eval(par2))));
                Flatten(c1, c2, pars, pts1, pts2, first, mid2, acc);
                Flatten(c1, c2, pars, pts1, pts2, mid2, last, acc);
            }
        }

        /// <summary>
        /// Returns the index of the sample farthest from the chord p1-p2, looking only at samples
        /// whose parameter lies strictly inside (left, right). err receives that distance. If no
        /// sample qualifies, or all distances are zero, it returns -1 with err 0. Among equal
        /// maxima the first sample wins.
        /// </summary>
        private int GetMaxError(List<KeyValuePair<Point3D, double>> ptpars, Point3D p1, Point3D p2, double left, double right, out double err)
        {
            int index = -1;
            double maxDist = 0.0;
            for (int i = 0; i < ptpars.Count; i++)
            {
                // Samples at the endpoints are excluded because they sit on the chord already and
                // would give a split at an existing node.
                if (!(ptpars[i].Value <= left) && !(ptpars[i].Value >= right))
                {
                    double dist = BevAPI.DistanceLinePoint(p1, p2, ptpars[i].Key);
                    if (dist > maxDist)
                    {
                        maxDist = dist;
                        index = i;
                    }
                }
            }
            err = maxDist;
            return index;
        }

        /// <summary>
        /// Single-curve form of Flatten. It inserts a node at the parameter of the sample farthest
        /// from the chord p1-p2, then refines both halves until every chord is within acc of the
        /// samples.
        /// </summary>
        private void FlattenTop(CompCurve c1, LinkedList<KeyValuePair<double, Point3D>> pars, List<KeyValuePair<Point3D, double>> pts1, LinkedListNode<KeyValuePair<double, Point3D>> first, LinkedListNode<KeyValuePair<double, Point3D>> last, double acc)
        {
            double left = first.Value.Key;
            double right = last.Value.Key;
            Point3D p1 = first.Value.Value;
            Point3D p2 = last.Value.Value;
            double err;
            int maxError = GetMaxError(pts1, p1, p2, left, right, out err);
            if (!(err <= acc))
            {
                double par = pts1[maxError].Value;
                LinkedListNode<KeyValuePair<double, Point3D>> mid = pars.AddAfter(first, new KeyValuePair<double, Point3D>(par, c1.Eval(par)));
                FlattenTop(c1, pars, pts1, first, mid, acc);
                FlattenTop(c1, pars, pts1, mid, last, acc);
            }
        }

        /// <summary>
        /// Builds evenly spaced lines from each top piece to its bottom piece. Pairs shorter than
        /// 1e-9 on both curves are skipped.
        /// </summary>
        private IEnumerable<Line> AutoSubdivide()
        {
            List<Line> lines = new List<Line>();
            double length = SubCurve.Length;
            // Target spacing is a thirtieth of SubCurve's bounding-box diagonal. It falls back to
            // TopCurve's diagonal, then to 1, so the count below never divides by zero.
            double step = SubCurve.Extents.Diagonal / 30.0;
            if (step <= 0.0)
            {
                step = TopCurve.Extents.Diagonal / 30.0;
            }
            if (step <= 0.0)
            {
                step = 1.0;
            }
            List<KeyValuePair<CompCurve, CompCurve>> pairs = ExtractSubCurve(Subdivide());
            foreach (KeyValuePair<CompCurve, CompCurve> pair in pairs)
            {
                CompCurve top = pair.Key;
                CompCurve bot = pair.Value;
                double maxLength = Math.Max(top.Length, bot.Length);
                if (!(maxLength < 1E-09))
                {
                    // Example: a pair 10 long with step 2 gives count 5 and six lines. A pair 4
                    // long gives 2, which is raised to 3, so every pair gets at least four lines.
                    int count = (int)(maxLength / step);
                    if (count < 3)
                    {
                        count = 3;
                    }
                    double topStep = top.Length / (double)count;
                    double botStep = bot.Length / (double)count;
                    for (int i = 0; i <= count; i++)
                    {
                        double topPar = 0.0;
                        double botPar = 0.0;
                        if (top.Length > 0.0)
                        {
                            // topStep*i/top.Length reduces to i/count. Both curves are therefore
                            // sampled at the same normalized parameters 0, 1/count, …, 1. A
                            // zero-length curve stays at parameter 0.
                            topPar = topStep * (double)i / top.Length;
                        }
                        if (bot.Length > 0.0)
                        {
                            botPar = botStep * (double)i / bot.Length;
                        }
                        Point3D topPt = top.Eval(topPar);
                        Point3D botPt = bot.Eval(botPar);
                        Vector3D dir = new Vector3D(topPt, botPt);
                        // topPt + dir equals botPt, so each line runs from the top curve to the
                        // bottom curve.
                        lines.Add(new Line(topPt, topPt + dir));
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns one list of lines per top piece. Each piece's tool-direction end points form a
        /// second curve, and CalcLines is run between the piece and that curve.
        /// </summary>
        public List<List<Line>> CalculateTop(double acc = 0.008, double maxtilt = 0.01, double maxangle = 0.01, bool fordisplay = false)
        {
            List<List<Line>> result = new List<List<Line>>();
            List<CompCurve> curves = ExtractSubCurveTop(SubdivideTop());
            VecMap vecMap = new VecMap();
            // Maps each connection's TopCurve parameter to its tool direction, or to the fixed
            // vector for fixed cutting.
            foreach (ConnectionVector connection in Connections)
            {
                if (Settings.CutType == CuttingType.Fixed)
                {
                    vecMap.Add(connection.TopParam, Settings.FixedVector);
                }
                else
                {
                    vecMap.Add(connection.TopParam, connection.Dir);
                }
            }
            maxangle = 3.0 * BevAPI.DegToRad;
            maxtilt = 3.0 * BevAPI.DegToRad;
            List<KeyValuePair<CompCurve, CompCurve>> pairs = new List<KeyValuePair<CompCurve, CompCurve>>();
            foreach (CompCurve item in curves)
            {
                if (!(item.Length < 1E-06))
                {
                    // The piece's ends are located on TopCurve so that the map can give the
                    // directions at its start and end.
                    double t = TopCurve.Param(item.StartPoint);
                    double t2 = TopCurve.Param(item.EndPoint);
                    Vector3D v = vecMap.Get(t, false);
                    Vector3D v2 = vecMap.Get(t2, true);
                    List<Point3D> points = new List<Point3D>();
                    IEnumerable<Line> lines = CalcLinesTop(item, acc, maxtilt, maxangle, v, v2);
                    foreach (Line line in lines)
                    {
                        points.Add(line.EndPoint);
                    }
                    // The end points of the direction lines (point plus direction) form the
                    // polyline that is paired with the top piece.
                    LinearPath p = new LinearPath(points);
                    pairs.Add(new KeyValuePair<CompCurve, CompCurve>(item, new CompCurve(p, 0.001)));
                }
            }
            List<Line> group = new List<Line>();
            foreach (KeyValuePair<CompCurve, CompCurve> pair in pairs)
            {
                CompCurve key = pair.Key;
                CompCurve value = pair.Value;
                if (!(Math.Max(key.Length, value.Length) < 1E-06))
                {
                    // Each non-degenerate pair becomes its own group, and group is replaced before
                    // the next one.
                    group.AddRange(CalcLines(key, value, acc, maxtilt, maxangle));
                    result.Add(group);
                    group = new List<Line>();
                }
            }
            if (group.Count > 0)
            {
                result.Add(group);
            }
            return result;
        }

        /// <summary>
        /// Chooses parameters on c1 and returns a line at each one, from the curve point along a
        /// direction interpolated from v1 to v2. The parameters come from chord-error refinement,
        /// then bend refinement (except for fixed cutting), then tilt refinement. Some engagement
        /// modes then add a further resampling.
        /// </summary>
        private List<Line> CalcLinesTop(CompCurve c1, double acc, double maxtilt, double maxangle, Vector3D v1, Vector3D v2)
        {
            // Samples at a tenth of acc so the chord-error search has points finer than the
            // tolerance it enforces.
            List<KeyValuePair<Point3D, double>> pts = c1.Flatten(acc * 0.1);
            LinkedList<KeyValuePair<double, Point3D>> linkedList = new LinkedList<KeyValuePair<double, Point3D>>();
            linkedList.AddFirst(new KeyValuePair<double, Point3D>(0.0, c1.StartPoint));
            linkedList.AddLast(new KeyValuePair<double, Point3D>(1.0, c1.EndPoint));
            FlattenTop(c1, linkedList, pts, linkedList.First, linkedList.Last, acc);
            if (Settings.CutType != CuttingType.Fixed)
            {
                // Each pass returns true if it inserted anything, so the loop repeats until a pass
                // inserts nothing. The node-count cap inside the method ends the loop once the
                // list holds more than 100 nodes.
                while (FixMaxAngleTop(c1, linkedList, maxangle)) { }
            }
            while (FixMaxTiltTop(c1, linkedList, maxtilt, v1, v2)) { }
            List<double> pars = new List<double>();
            foreach (KeyValuePair<double, Point3D> node in linkedList)
            {
                pars.Add(node.Key);
            }

            pars.Sort();
            // The refiners can insert parameters out of order and nearly equal to each other.
            // Sorting and merging within 1e-6 gives a strictly increasing list.
            pars = BevAPI.Unique(pars, 1e-6);

            // && binds tighter than ||, so TopToBottom resamples even when BotCurve is null, while
            // ToolToBottom needs BotCurve.
            if (BotCurve != null && Settings.Engagement.Mode == EngagementType.ToolToBottom ||
                Settings.Engagement.Mode == EngagementType.TopToBottom)
            {
                List<double> newpars = new List<double>();
                double len = c1.Length;
                // Each span is cut into floor(span/minpar) equal parts, at least one. Example: len
                // 50 gives minpar 0.02, so a span of 0.1 gets 5 parts and a span of 0.01 stays
                // whole. Shared span ends are added twice and merged by Unique below.
                double minpar = 1.0 / len;

                for (int i = 1; i < pars.Count; i++)
                {
                    double t1 = pars[i - 1];
                    double t2 = pars[i];

                    double par = t2 - t1;
                    int cnt = (int)Math.Floor(par / minpar);
                    if (cnt <= 0)
                    {
                        cnt = 1;
                    }

                    double step = par / cnt;
                    newpars.Add(t1);
                    for (int j = 1; j < cnt; j++)
                    {
                        newpars.Add(t1 + j * step);
                    }
                    newpars.Add(t2);
                }

                pars = newpars;
                pars = BevAPI.Unique(pars, 1e-6);
            }

            List<Line> lines = new List<Line>();
            foreach (double par in pars)
            {
                Point3D pt = c1.Eval(par);
                // The direction uses the same parameter as the point, so the tool direction
                // follows position along the piece.
                Vector3D dir = BevAPI.Interpolate(v1, v2, par);
                lines.Add(new Line(pt, pt + dir));
            }
            return lines;
        }

        /// <summary>
        /// Sums the path length of every group.
        /// </summary>
        private double Length(List<List<Line>> lines)
        {
            double total = 0.0;
            foreach (List<Line> line in lines)
            {
                total += Length(line);
            }
            return total;
        }

        /// <summary>
        /// Polyline length through the start points of consecutive lines; the first term is zero.
        /// An empty list throws on lines[0].
        /// </summary>
        private double Length(List<Line> lines)
        {
            double total = 0.0;
            Point3D startPoint = lines[0].StartPoint;
            foreach (Line line in lines)
            {
                total += startPoint.DistanceTo(line.StartPoint);
                startPoint = line.StartPoint;
            }
            return total;
        }

        /// <summary>
        /// Same polyline length, measured through the nodes' pt positions.
        /// </summary>
        private double Length(List<Cutting5xNode> lines)
        {
            double total = 0.0;
            Point3d pt = lines[0].pt;
            foreach (Cutting5xNode line in lines)
            {
                total += pt.Distance(line.pt);
                pt = line.pt;
            }
            return total;
        }

        /// <summary>
        /// Adds nodes where the path bends sharply between neighbours. The angle at a node between
        /// the vectors to its neighbours is π on a straight run. When it drops below π - maxangle,
        /// the curve is evaluated halfway to each neighbour. If the angle to those midpoints is
        /// wider by more than a tenth of maxangle, the chords are cutting the corner, and a node is
        /// inserted at the previous midpoint. Returns whether anything was inserted.
        /// </summary>
        private bool FixMaxAngleTop(CompCurve c1, LinkedList<KeyValuePair<double, Point3D>> pars, double maxangle)
        {
            // Example: maxangle 3° gives a limit of 177°, so only bends of more than 3° from
            // straight are examined.
            double limit = Math.PI - maxangle;
            LinkedListNode<KeyValuePair<double, Point3D>> node = pars.First;
            bool result = false;
            while (node != null)
            {
                LinkedListNode<KeyValuePair<double, Point3D>> previous = node.Previous;
                LinkedListNode<KeyValuePair<double, Point3D>> next = node.Next;
                if (previous != null && next != null)
                {
                    Point3D value = node.Value.Value;
                    Vector3D dir = new Vector3D(value, previous.Value.Value);
                    Vector3D dir2 = new Vector3D(value, next.Value.Value);
                    double parBefore = (previous.Value.Key + node.Value.Key) * 0.5;
                    double parAfter = (node.Value.Key + next.Value.Key) * 0.5;
                    bool insert = false;
                    if (dir.Normalize() && dir2.Normalize())
                    {
                        double angle = Vector3D.AngleBetween(dir, dir2);
                        if (angle < limit)
                        {
                            Point3D ptBefore = c1.Eval(parBefore);
                            Point3D ptAfter = c1.Eval(parAfter);
                            dir = new Vector3D(value, ptBefore);
                            dir2 = new Vector3D(value, ptAfter);
                            if (dir.Normalize() && dir2.Normalize() && Vector3D.AngleBetween(dir, dir2) > angle + maxangle * 0.1)
                            {
                                insert = true;
                            }
                        }
                    }
                    if (insert)
                    {
                        pars.AddBefore(node, new KeyValuePair<double, Point3D>(parBefore, c1.Eval(parBefore)));
                        result = true;
                        // The midpoint after this node is normally added as the next node's own
                        // before-midpoint when that node is visited. The last node is never
                        // visited because it has no successor, so that midpoint is added here
                        // instead.
                        if (next.Next == null)
                        {
                            pars.AddAfter(node, new KeyValuePair<double, Point3D>(parAfter, c1.Eval(parAfter)));
                        }
                    }
                }
                node = node.Next;
                // The cap is tested after each step. Once the list is over 100 nodes, a pass ends
                // at the second node without inserting, so the caller's loop stops.
                if (pars.Count > 100) break;
            }
            return result;
        }

        /// <summary>
        /// Halves every span whose interpolated tool directions at its two ends differ by more than
        /// maxtilt, and returns whether any span was halved. Example: with a 3° limit, a span whose
        /// end directions differ by 10° gets a midpoint, and each half is tested again on the next
        /// pass.
        /// </summary>
        private bool FixMaxTiltTop(CompCurve c1, LinkedList<KeyValuePair<double, Point3D>> pars, double maxtilt, Vector3D v1, Vector3D v2)
        {
            LinkedListNode<KeyValuePair<double, Point3D>> node = pars.First;
            bool result = false;
            while (node != null)
            {
                LinkedListNode<KeyValuePair<double, Point3D>> next = node.Next;
                if (next != null)
                {
                    double key = node.Value.Key;
                    double key2 = next.Value.Key;
                    Vector3D dir = BevAPI.Interpolate(v1, v2, key);
                    Vector3D dir2 = BevAPI.Interpolate(v1, v2, key2);
                    if (dir.Normalize() && dir2.Normalize() && Vector3D.AngleBetween(dir, dir2) > maxtilt)
                    {
                        result = true;
                        double mid = (key + key2) * 0.5;
                        // Moving to the new node makes the step below jump to the old successor,
                        // so both halves wait for the caller's next pass.
                        node = pars.AddAfter(node, new KeyValuePair<double, Point3D>(mid, c1.Eval(mid)));
                    }
                }
                node = node.Next;
                if (pars.Count > 50) break;
            }
            return result;
        }

        /// <summary>
        /// Splits the pairs at quality boundaries, then returns the run of pairs that starts at
        /// SubCurve's start point and is SubCurve's length plus any overcut long, measured on the
        /// top curves. Bottom curves are always split at the same parameters as their top curves.
        /// If no valid run can be set up, it returns the split pairs unchanged.
        /// </summary>
        private List<KeyValuePair<CompCurve, CompCurve>> ExtractSubCurve(List<KeyValuePair<CompCurve, CompCurve>> curves)
        {
            curves = SplitAtQuality(curves);
            double getOvercut = Settings.GetOvercut;
            // A closed SubCurve gets no overcut, because a closed path needs no extension past its
            // own end.
            if (SubCurve.Closed && getOvercut > 0.0)
            {
                getOvercut = 0.0;
            }
            List<KeyValuePair<CompCurve, CompCurve>> list = new List<KeyValuePair<CompCurve, CompCurve>>();
            Point3D pt = SubCurve.StartPoint;
            double total = SubCurve.Length + getOvercut;
            if (total <= 0.0)
            {
                return curves;
            }
            // An open TopCurve has nothing to wrap onto, so an overcut that would run past
            // SubCurve's end is not applied.
            if (!TopCurve.Closed && total > SubCurve.Length)
            {
                return curves;
            }
            bool found = false;
            int i;
            for (i = 0; i < curves.Count; i++)
            {
                CompCurve top = curves[i].Key;
                CompCurve bot = curves[i].Value;
                double par = top.Param(pt);
                // Finds the first top piece whose parameter for the start point evaluates back to
                // within 1e-4 of it. Results of -1 or below are treated as not on the piece.
                if (par > -1.0 && pt.DistanceTo(top.Eval(par)) < 0.0001)
                {
                    if (par == 0.0)
                    {
                        list.Add(new KeyValuePair<CompCurve, CompCurve>(top, bot));
                    }
                    else
                    {
                        if (par == 1.0)
                        {
                            // A start at the very end of this piece is also the start of the next
                            // piece, so the search moves on to that piece.
                            continue;
                        }
                        if (par < 1.0)
                        {
                            List<CompCurve> topParts = top.Split(par);
                            List<CompCurve> botParts = bot.Split(par);
                            list.Add(new KeyValuePair<CompCurve, CompCurve>(topParts[1], botParts[1]));
                        }
                    }
                    // The break skips the for-loop's own increment, so i is advanced here to point
                    // at the piece after the starting one.
                    i++;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return curves;
            }
            double done = list[0].Key.Length;
            int count;
            // The starting piece alone covers the needed length, so it is cut at that length and
            // returned by itself.
            if (done >= total)
            {
                CompCurve compCurve = list[0].Key;
                CompCurve botCurve = list[0].Value;
                double t = compCurve.ParamAtLength(total);
                List<CompCurve> topSplit = compCurve.Split(t);
                List<CompCurve> botSplit = botCurve.Split(t);
                list.Clear();
                list.Add(new KeyValuePair<CompCurve, CompCurve>(topSplit[0], botSplit[0]));
                return list;
            }
            count = curves.Count;
            // Walks on from the starting piece, wrapping by index, and adds whole pieces until one
            // would pass total; that piece is cut at the remaining length. Example: pieces 10, 20
            // and 30 long, starting at the head of the first, with total 35, give 10, 20 and the
            // first 5 of the third.
            do
            {
                CompCurve topPiece = curves[i % count].Key;
                CompCurve botPiece = curves[i % count].Value;
                double segLength = topPiece.Length;
                if (done + segLength <= total)
                {
                    list.Add(new KeyValuePair<CompCurve, CompCurve>(topPiece, botPiece));
                }
                else
                {
                    double t2 = topPiece.ParamAtLength(total - done);
                    List<CompCurve> topPieceSplit = topPiece.Split(t2);
                    List<CompCurve> botPieceSplit = botPiece.Split(t2);
                    list.Add(new KeyValuePair<CompCurve, CompCurve>(topPieceSplit[0], botPieceSplit[0]));
                }
                if (done + segLength > total)
                {
                    break;
                }
                done += segLength;
                i++;
            }
            while (i < count || TopCurve.Closed);
            return list;
        }

        /// <summary>
        /// Splits each curve at the quality boundary points that lie within 0.001 of it at an
        /// interior parameter, giving one sub-curve per gap between 0, the split parameters and 1.
        /// </summary>
        private List<CompCurve> SplitAtQualityTop(List<CompCurve> curves)
        {
            List<Point3D> qualityPos = GetQualityPos();
            List<CompCurve> list = new List<CompCurve>();
            foreach (CompCurve curf in curves)
            {
                CompCurve curve = curf;
                List<double> pars = new List<double>();
                for (int i = 0; i < qualityPos.Count; i++)
                {
                    Point3D pos = qualityPos[i];
                    if (!(pos == null))
                    {
                        Point3D closest = curve.ClosestPointTo(pos);
                        if (pos.DistanceTo(closest) < 0.001)
                        {
                            double par = curve.Param(closest);
                            if (par > 0.0 && par < 1.0)
                            {
                                pars.Add(par);
                                // The position is consumed once it has split a curve, so it cannot
                                // split a later curve as well. Positions landing exactly on a
                                // curve end stay available.
                                qualityPos[i] = null;
                            }
                        }
                    }
                }
                if (pars.Count <= 0)
                {
                    list.Add(curve);
                    continue;
                }
                // Example: one interior split at 0.3 gives parameters 0, 0.3 and 1, and so two
                // sub-curves.
                pars.Add(0.0);
                pars.Add(1.0);
                pars.Sort();
                pars = Calc.Unique(pars, 1E-06);
                for (int j = 1; j < pars.Count; j++)
                {
                    CompCurve item = curve.SubCurve2(pars[j - 1], pars[j]);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Pair form of SplitAtQualityTop. Positions are matched against the top curve only.
        /// </summary>
        private List<KeyValuePair<CompCurve, CompCurve>> SplitAtQuality(List<KeyValuePair<CompCurve, CompCurve>> curves)
        {
            List<Point3D> qualityPos = GetQualityPos();
            List<KeyValuePair<CompCurve, CompCurve>> list = new List<KeyValuePair<CompCurve, CompCurve>>();
            foreach (KeyValuePair<CompCurve, CompCurve> pair in curves)
            {
                List<double> pars = new List<double>();
                CompCurve key = pair.Key;
                for (int i = 0; i < qualityPos.Count; i++)
                {
                    Point3D pos = qualityPos[i];
                    if (!(pos == null))
                    {
                        Point3D closest = key.ClosestPointTo(pos);
                        if (pos.DistanceTo(closest) < 0.001)
                        {
                            double par = key.Param(closest);
                            if (par > 0.0 && par < 1.0)
                            {
                                pars.Add(par);
                                qualityPos[i] = null;
                            }
                        }
                    }
                }
                if (pars.Count <= 0)
                {
                    list.Add(pair);
                    continue;
                }
                pars.Add(0.0);
                pars.Add(1.0);
                pars.Sort();
                pars = Calc.Unique(pars, 1E-06);
                for (int j = 1; j < pars.Count; j++)
                {
                    CompCurve key2 = pair.Key.SubCurve2(pars[j - 1], pars[j]);
                    // The bottom curve is cut at the top curve's parameters, so matching pieces
                    // share the same normalized ranges.
                    CompCurve value = pair.Value.SubCurve2(pars[j - 1], pars[j]);
                    list.Add(new KeyValuePair<CompCurve, CompCurve>(key2, value));
                }
            }
            return list;
        }

        /// <summary>
        /// Evaluates SubCurve at both ends of every quality interval, with ends closer than 1e-6
        /// merged. Example: intervals [0, 0.4] and [0.4, 1] give three points.
        /// </summary>
        private List<Point3D> GetQualityPos()
        {
            List<double> pars = new List<double>();
            foreach (Pair<Interval, Quality> quality in Qualities)
            {
                pars.Add(quality.First.Left);
                pars.Add(quality.First.Right);
            }
            pars.Sort();
            pars = Calc.Unique(pars, 1E-06);
            List<Point3D> points = new List<Point3D>();
            foreach (double par in pars)
            {
                points.Add(SubCurve.Eval(par));
            }
            return points;
        }

        /// <summary>
        /// Cuts TopCurve and BotCurve between each pair of consecutive connections, each at that
        /// connection's own parameter for the curve. n connections give n - 1 pairs, and fewer than
        /// two give none.
        /// </summary>
        private List<KeyValuePair<CompCurve, CompCurve>> Subdivide()
        {
            List<KeyValuePair<CompCurve, CompCurve>> list = new List<KeyValuePair<CompCurve, CompCurve>>();
            for (int i = 1; i < Connections.Count; i++)
            {
                ConnectionVector connectionVector = Connections[i - 1];
                ConnectionVector connectionVector2 = Connections[i];
                CompCurve item = TopCurve.SubCurve2(connectionVector.TopParam, connectionVector2.TopParam);
                CompCurve item2 = BotCurve.SubCurve2(connectionVector.BotParam, connectionVector2.BotParam);
                list.Add(new KeyValuePair<CompCurve, CompCurve>(item, item2));
            }
            return list;
        }

        /// <summary>
        /// Single-curve form of ExtractSubCurve with the same trimming and wrapping. It returns an
        /// empty list when total is not positive, when there are no pieces, or when the start point
        /// lies on no piece.
        /// </summary>
        private List<CompCurve> ExtractSubCurveTop(List<CompCurve> curves)
        {
            curves = SplitAtQualityTop(curves);
            double getOvercut = Settings.GetOvercut;
            if (SubCurve.Closed && getOvercut > 0.0)
            {
                getOvercut = 0.0;
            }
            List<CompCurve> list = new List<CompCurve>();
            Point3D pt = SubCurve.StartPoint;
            double total = SubCurve.Length + getOvercut;
            // Unlike the pair form, a non-positive length yields no pieces rather than the input.
            if (total <= 0.0)
            {
                return list;
            }
            if (!TopCurve.Closed && total > SubCurve.Length)
            {
                return curves;
            }
            if (curves.Count <= 0)
            {
                return list;
            }
            bool found = false;
            int i;
            for (i = 0; i < curves.Count; i++)
            {
                CompCurve compCurve = curves[i];
                double par = compCurve.Param(pt);
                if (par > -1.0)
                {
                    Point3D point3D = compCurve.Eval(par);
                    if (pt.DistanceTo(point3D) < 0.0001)
                    {
                        if (par == 0.0)
                        {
                            list.Add(compCurve);
                        }
                        else
                        {
                            if (par == 1.0)
                            {
                                continue;
                            }
                            if (par < 1.0)
                            {
                                List<CompCurve> split = compCurve.Split(par);
                                list.Add(split[1]);
                            }
                        }
                        i++;
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                // When the start cannot be matched, the pieces are drawn in dark green and
                // SubCurve in dark magenta so that the mismatch can be seen in the viewport.
                foreach (CompCurve curf in curves)
                {
                    CompCurve curve = curf;
                    BevAPI.Viewport.Add(curve.ToCompositeCurve(), System.Drawing.Color.DarkGreen, false);
                }
                BevAPI.Viewport.Add(SubCurve.ToCompositeCurve(), System.Drawing.Color.DarkMagenta, false);
                return list;
            }
            double done = list[0].Length;
            int count;
            if (done >= total)
            {
                CompCurve first = list[0];
                double t = first.ParamAtLength(total);
                List<CompCurve> firstSplit = first.Split(t);
                list.Clear();
                list.Add(firstSplit[0]);
                return list;
            }
            count = curves.Count;
            do
            {
                CompCurve piece = curves[i % count];
                double segLength = piece.Length;
                if (done + segLength <= total)
                {
                    list.Add(piece);
                }
                else
                {
                    double t2 = piece.ParamAtLength(total - done);
                    List<CompCurve> pieceSplit = piece.Split(t2);
                    list.Add(pieceSplit[0]);
                }
                if (done + segLength > total)
                {
                    break;
                }
                done += segLength;
                i++;
            }
            while (i < count || TopCurve.Closed);
            return list;
        }

        /// <summary>
        /// Top-only form of Subdivide: one TopCurve piece per consecutive pair of connections.
        /// </summary>
        private List<CompCurve> SubdivideTop()
        {
            List<CompCurve> list = new List<CompCurve>();
            for (int i = 1; i < Connections.Count; i++)
            {
                ConnectionVector connectionVector = Connections[i - 1];
                ConnectionVector connectionVector2 = Connections[i];
                CompCurve item = TopCurve.SubCurve2(connectionVector.TopParam, connectionVector2.TopParam);
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// On a closed curve the seam has two parameters. A value within 1e-6 of either end is
        /// moved to 1 when t is positive and to 0 otherwise. Example: 0.9999995 with t = -1 becomes
        /// 0. Open curves return par unchanged.
        /// </summary>
        private double GetBotParam(CompCurve c, double par, double t)
        {
            if (!c.Closed)
            {
                return par;
            }
            double distStart = Math.Abs(par - 0.0);
            double distEnd = Math.Abs(par - 1.0);
            if (distStart < 1E-06 || distEnd < 1E-06)
            {
                if (t > 0.0)
                {
                    par = 1.0;
                }
                else
                {
                    par = 0.0;
                }
            }
            return par;
        }

        private void CreateBlock()
        {
        }

        /// <summary>
        /// Returns a copy so callers cannot alter the stored arc, or null when there is none.
        /// </summary>
        public Arc LeadinArc()
        {
            if (mLeadinArc == null)
            {
                return null;
            }
            return (Arc)mLeadinArc.Clone();
        }

        public Arc LeadoutArc()
        {
            if (mLeadoutArc == null)
            {
                return null;
            }
            return (Arc)mLeadoutArc.Clone();
        }

        /// <summary>
        /// Returns a copy of the stored lead-in position.
        /// </summary>
        public Point3D LeadinPos()
        {
            return (Point3D)mLeadinPos.Clone();
        }

        public Point3D LeadoutPos()
        {
            return (Point3D)mLeadoutPos.Clone();
        }

        /// <summary>
        /// Lets the lead-in vector and plane be edited in the transformed frame t, then stores them
        /// back in the untransformed frame. Recalculation is optional.
        /// </summary>
        internal void EditLeadin(Transformation t, bool recalc)
        {
            Plane plane = SubCurve.Plane();
            plane.TransformBy(t);
            // The work plane is flipped when its normal points down, so EditLead always gets a
            // plane facing +Z.
            if (plane.AxisZ.Z < 0.0)
            {
                plane.Flip();
            }
            Point3D mLeadinPos = LeadinPos();
            Vector3D leadinVector = (Vector3D)Settings.Leads.LeadinVector.Clone();
            // The local copy is moved back by the lead-in vector to the lead's other end, which
            // then becomes the lead-in plane's origin. The stored position is not changed.
            mLeadinPos -= leadinVector;
            Plane leadinPlane = (Plane)Settings.Leads.LeadinPlane.Clone();
            leadinPlane.Origin = (Point3D)mLeadinPos.Clone();
            Vector3D tangent = (Vector3D)SubCurve.StartTangent().Clone();
            tangent.TransformBy(t);
            mLeadinPos.TransformBy(t);
            leadinVector.TransformBy(t);
            leadinPlane.TransformBy(t);
            // The inverse of t brings the edited vector and plane back into the frame in which
            // Settings holds them.
            Transformation t2 = (Transformation)t.Clone();
            t2.Invert();
            EditLead(mLeadinPos, tangent, ref leadinVector, ref leadinPlane, plane, DALVEREX.DORROTRA.LTF.SpecifyLeadin);
            leadinVector.TransformBy(t2);
            leadinPlane.TransformBy(t2);
            Settings.Leads.LeadinVector = leadinVector;
            Settings.Leads.LeadinPlane = leadinPlane;
            if (recalc)
            {
                // The recalculation receives t so that it can work in the same frame used for the
                // edit.
                Recalculate(Settings, t);
            }
        }

        /// <summary>
        /// Mirror of EditLeadin for the lead-out, using SubCurve's end tangent and the lead-out
        /// vector and plane.
        /// </summary>
        internal void EditLeadout(Transformation t, bool recalc)
        {
            Plane plane = SubCurve.Plane();
            plane.TransformBy(t);
            if (plane.AxisZ.Z < 0.0)
            {
                plane.Flip();
            }
            Point3D mLeadoutPos = LeadoutPos();
            Vector3D leadoutVector = (Vector3D)Settings.Leads.LeadoutVector.Clone();
            mLeadoutPos -= leadoutVector;
            Plane leadoutPlane = (Plane)Settings.Leads.LeadoutPlane.Clone();
            leadoutPlane.Origin = (Point3D)mLeadoutPos.Clone();
            Vector3D tangent = (Vector3D)SubCurve.EndTangent().Clone();
            tangent.TransformBy(t);
            mLeadoutPos.TransformBy(t);
            leadoutVector.TransformBy(t);
            leadoutPlane.TransformBy(t);
            Transformation t2 = (Transformation)t.Clone();
            t2.Invert();
            EditLead(mLeadoutPos, tangent, ref leadoutVector, ref leadoutPlane, plane, DALVEREX.DORROTRA.LTF.SpecifyLeadout);
            leadoutVector.TransformBy(t2);
            leadoutPlane.TransformBy(t2);
            Settings.Leads.LeadoutVector = leadoutVector;
            Settings.Leads.LeadoutPlane = leadoutPlane;
            if (recalc)
            {
                Recalculate(Settings, t);
            }
        }
    }
}
