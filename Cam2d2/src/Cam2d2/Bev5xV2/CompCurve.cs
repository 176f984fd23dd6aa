/*
 * Keeps a path of Eyeshot curves as an ordered list and maps a single parameter from 0 to 1 onto
 * it, with each segment's share set by its length. Every add clones the input, tries to promote it
 * to a simpler curve type, breaks it into pieces, and updates the running Length, the length
 * table, the longest segment and the Extents box. Eval, Tangent, Split, Param and Flatten all rely
 * on those cached lengths, so curves must go in through Add. Join, Reverse, Transform, Clean and
 * ChangeStart change the list in place. Save and Load write and read the same layout: count,
 * tolerance, then each curve.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2.Bev5xV2
{
    public class CompCurve
    {
        /// <summary>
        /// Segment with the greatest cached length; ties keep the one added first, and it is null
        /// until something is added.
        /// </summary>
        public ICurve LongestCurve;
        /// <summary>
        /// Segments in path order; the lookup tables are keyed by these exact curve objects, so
        /// swapping in outside curves bypasses the cached lengths.
        /// </summary>
        public List<ICurve> curves = new List<ICurve>();

        /// <summary>
        /// Gap allowed between start and end for Closed; Add(ICurve) also passes it as the regen
        /// deviation when a bounding box is missing.
        /// </summary>
        double Tolerance = 1e-3;

        /// <summary>
        /// Union of every segment's bounding box, grown by AddInternal and rebuilt by Transform.
        /// </summary>
        public Extents3d Extents { get; set; } = new Extents3d();

        #region Construction

        public CompCurve(double tol = 1e-3)
        {
            this.Tolerance = tol;
        }

        /// <summary>
        /// Starts from a zero-length line so StartPoint and EndPoint are defined before anything
        /// else is added.
        /// </summary>
        public CompCurve(Point3D pt, double tol = 1e-3)
        {
            this.Tolerance = tol;

            Line l = new Line(pt, pt);
            Add(l);
        }

        /// <summary>
        /// Add clones each curve, so the copy shares no entities with other; the copied Extents
        /// then replace the box Add built.
        /// </summary>
        public CompCurve(CompCurve other)
        {
            foreach (var c in other.curves) Add(c);
            Tolerance = other.Tolerance;
            this.Extents = new Extents3d(other.Extents);
        }

        /// <summary>
        /// Moves every segment in place and rebuilds Extents from scratch; a segment with no box
        /// yet is regenerated at the viewport deviation first.
        /// </summary>
        public void Transform(Transformation t)
        {
            Extents = new Extents3d();

            foreach (var entity in curves)
            {
                (entity as Entity).TransformBy(t);

                Point3D a = (entity as Entity).BoxMin;
                Point3D b = (entity as Entity).BoxMax;

                if (a == null)
                {
                    (entity as Entity).Regen(BevAPI.Viewport.GetVisualRefinementDeviation());
                    a = (entity as Entity).BoxMin;
                    b = (entity as Entity).BoxMax;
                }

                Extents.Append(a);
                Extents.Append(b);
            }
        }

        /// <summary>
        /// Turns a local parameter on segment idx into a global one. Example: lengths 3 and 1, idx
        /// 1 with domain [0,2] and par 1 gives p1 = 0.5, g1 = 3/4, g2 = 1, result 0.875.
        /// </summary>
        public double ToGlobalParam(int idx, double par)
        {
            double p1 = 0;
            // A segment with an empty domain maps every local value to its start.
            if (curves[idx].Domain.Length > 0) p1 = (par - curves[idx].Domain.Left) / curves[idx].Domain.Length;

            double l = 0;
            for (int i = 0; i < idx; i++) l += CurveLength(i);

            double g1 = l / Length;
            double g2 = (l + CurveLength(idx)) / Length;

            return g1 + (g2 - g1) * p1;
        }

        /// <summary>
        /// With join true, the pieces are reordered and flipped into one chain by Join after all
        /// are added.
        /// </summary>
        public CompCurve(List<ICurve> c, bool join = true, double tol = 1e-3)
        {
            this.Tolerance = tol;

            foreach (var cc in c) Add(cc);

            if(join) Join();
        }

        /// <summary>
        /// Writes the count, then Tolerance, then each segment; Load reads back in this same order.
        /// </summary>
        internal void Save(System.IO.BinaryWriter bw)
        {
            if (curves.Count == 1 && curves[0] is Arc)
            {
                Arc arc = curves[0] as Arc;

                // A lone full circle is split into two halves first, and this instance takes on
                // the two-piece state before writing.
                if (arc.AngleInRadians >= 2 * Math.PI)
                {
                    CompCurve cc = new CompCurve(Tolerance);

                    ICurve c1, c2;
                    arc.SplitAt(arc.Domain.Mid, out c1, out c2);

                    cc.Add(c1);
                    cc.Add(c2);

                    this.curves = cc.curves;
                    CurveLengths = cc.CurveLengths;
                    CurveParams = cc.CurveParams;
                    LongestCurve = cc.LongestCurve;
                    Extents = cc.Extents;
                }
            }

            bw.Write(curves.Count);
            bw.Write(Tolerance);

            foreach (ICurve c in curves)
            {
                if (c is Arc)
                {
                    SaveLoad.SaveArc(c as Arc, bw, false);
                }
                else
                {
                    SaveLoad.SaveICurve(c, bw);
                }
            }
        }

        /// <summary>
        /// Curves are added at the viewport's refinement deviation, so their lengths, extents and
        /// longest segment are rebuilt instead of read.
        /// </summary>
        public static CompCurve Load(Bev5xViewport vp, System.IO.BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            CompCurve cc = new CompCurve(br.ReadDouble());

            for (int i = 0; i < count; i++)
            {
                cc.Add(SaveLoad.LoadICurve(vp, br, version), vp.GetVisualRefinementDeviation());
            }

            return cc;
        }

        public CompCurve(ICurve c, double tol = 1e-3)
        {
            this.Tolerance = tol;

            Add(c);
        }

        /// <summary>
        /// When there are no segments, double.MinValue makes the first added curve become the
        /// longest, even one of zero length.
        /// </summary>
        public double Longest
        {
            get
            {
                if (LongestCurve == null) return double.MinValue;
                return CurveLengths[LongestCurve];
            }
        }

        /// <summary>
        /// Clones c so the caller's entity is never held, promotes a generic Curve when Promote
        /// returns a result, and adds a Curve's decomposed pieces one by one; accbbox is the regen
        /// deviation used if a box is missing.
        /// </summary>
        void Add(ICurve c, double accbbox)
        {
            ICurve ic = (ICurve)(c as Entity).Clone();

            if ((ic is Curve))
            {
                ICurve ic2 = (ic as Curve).Promote();
                if (ic2 != null) ic = ic2;
            }

            if (ic is Curve)
            {
                foreach (var c2 in (ic as Curve).Decompose())
                {
                    AddInternal(c2, accbbox);
                }
            }
            else
            {
                AddInternal(ic, accbbox);
            }
        }

        /// <summary>
        /// Keeps Length equal to the sum of CurveLengths and registers the curve in both tables
        /// under the same object key.
        /// </summary>
        void AddInternal(ICurve ic, double accbbox)
        {
            double len = ic.Length();

            curves.Add(ic);
            Length += len;
            CurveLengths[ic] = len;
            CurveParams[ic] = new DoubleMap();

            // Strict comparison, so a later segment of equal length does not replace the current
            // longest one.
            if (len > Longest)
            {
                LongestCurve = ic;
            }

            Point3D a = (ic as Entity).BoxMin;
            Point3D b = (ic as Entity).BoxMax;

            // Some entities have no bounding box until regenerated, so they are regenerated once
            // before their corners are added to Extents.
            if (a == null)
            {
                (ic as Entity).Regen(accbbox);
                a = (ic as Entity).BoxMin;
                b = (ic as Entity).BoxMax;
            }

            Extents.Append(a);
            Extents.Append(b);
        }

        public void Add(ICurve c)
        {
            Add(c, Tolerance);
        }

        public void Add(CompCurve c)
        {
            foreach (var cc in c.curves) Add(cc);
        }

        /// <summary>
        /// Resets all state derived from the segments; Tolerance is kept.
        /// </summary>
        public void Clear()
        {
            curves.Clear();
            LongestCurve = null;

            Length = 0;

            CurveLengths.Clear();
            CurveParams.Clear();

            Extents = new Extents3d();
        }

        public double Length { get; set; }

        public Dictionary<ICurve, double> CurveLengths = new Dictionary<ICurve, double>();
        public Dictionary<ICurve, DoubleMap> CurveParams = new Dictionary<ICurve, DoubleMap>();

        /// <summary>
        /// Checks every segment and keeps the nearest projected point; on ties the earlier segment
        /// wins. At least one segment must exist.
        /// </summary>
        public Point3D ClosestPointTo(Point3D pt)
        {
            double p;
            curves[0].ClosestPointTo(pt, out p);
            Point3D ip = curves[0].PointAt(p);

            double best = pt.DistanceTo(ip);

            for (int i = 1; i < EdgeCount; i++)
            {
                curves[i].ClosestPointTo(pt, out p);
                Point3D ip2 = curves[i].PointAt(p);

                double d = pt.DistanceTo(ip2);
                if (d < best)
                {
                    best = d;
                    ip = ip2;
                }
            }

            return ip;
        }

        /// <summary>
        /// Walks the cached lengths to the segment that holds the given arc length and returns the
        /// global parameter. Example: lengths 3 and 1 with length 3.5 land 0.5 into the second
        /// segment; for a line that is p2 = 0.5, giving 0.75 + 0.5 × 0.25 = 0.875. It returns -1
        /// past the end.
        /// </summary>
        public double ParamAtLength(double length)
        {
            double clength = 0;
            foreach (var c in curves)
            {
                double curveLength = CurveLengths[c];

                // Zero-length segments have no share of the range, so they are skipped.
                if (curveLength <= 0)
                {
                    continue;
                }

                if (clength + curveLength >= length)
                {
                    double g1 = clength / Length;
                    double g2 = (clength + curveLength) / Length;

                    c.GetParamFromLength(length - clength, out double p);
                    // The local parameter is scaled by its domain, so on curves whose parameter is
                    // not proportional to length this fraction differs from the length fraction.
                    double p2 = (p - c.Domain.Left) / c.Domain.Length;

                    return g1 + p2 * (g2 - g1);
                }

                clength += curveLength;
            }

            return -1;
        }

        /// <summary>
        /// Returns the global parameter of the first segment, in list order, that comes within
        /// mindist of pt. The distance limit grows by 1.5 on each of the four passes (0.0001,
        /// 0.00015, 0.000225, 0.0003375), and -1 is returned if none matches.
        /// </summary>
        public double Param(Point3D pt)
        {
            double mindist = 0.0001;

            for (int retries = 0; retries < 4; retries++)
            {
                double clength = 0;
                foreach (var c in curves)
                {
                    double curveLength = CurveLengths[c];

                    c.ClosestPointTo(pt, out double p);
                    Point3D pt2 = c.PointAt(p);

                    if (pt.DistanceTo(pt2) < mindist)
                    {
                        double g1 = clength / Length;
                        double g2 = (clength + curveLength) / Length;

                        double p2 = 0;
                        if (c.Domain.Length > 0)
                            p2 = (p - c.Domain.Left) / c.Domain.Length;

                        return g1 + p2 * (g2 - g1);
                    }

                    clength += curveLength;
                }

                mindist *= 1.5;
            }

            return -1;
        }

        /// <summary>
        /// Global parameters outside 0..1 wrap on closed paths (-0.25 becomes 0.75) and clamp to
        /// the end points on open ones.
        /// </summary>
        public Point3D Eval(double param)
        {
            if (param < 0)
            {
                if (Closed)
                {
                    while (param < 0) param++;
                }
                else
                {
                    return StartPoint;
                }
            }
            else if (param > 1)
            {
                if (Closed)
                {
                    while (param > 1) param--;
                }
                else
                {
                    return EndPoint;
                }
            }
            else if (Length <= 0)
                return StartPoint;

            var clength = 0.0;
            foreach (var c in curves)
            {
                double curveLength = CurveLengths[c];

                if (curveLength <= 0)
                {
                    continue;
                }

                double cg2 = (clength + curveLength) / Length;
                // The first segment whose upper bound reaches param owns it, so a value on a joint
                // resolves to the earlier segment.
                if (cg2 >= param)
                {
                    double g1 = clength / Length;
                    double g2 = (clength + curveLength) / Length;

                    double param2 = (param - g1) / (g2 - g1);
                    double p = c.Domain.ParameterAt(param2);
                    return c.PointAt(p);
                }

                clength += curveLength;
            }

            // Reached only through rounding when param is just above the last bound.
            return EndPoint;
        }

        /// <summary>
        /// Samples the path at the viewport deviation and fits a best plane through the sampled
        /// points, ignoring their parameters.
        /// </summary>
        internal Plane Plane()
        {
            var cpts = Flatten(BevAPI.Viewport.GetVisualRefinementDeviation());

            var pts = new List<Point3D>();
            foreach (var p in cpts)
            {
                pts.Add(p.Key);
            }

            return BevAPI.FindBestPlane(pts);
        }

        /// <summary>
        /// Skips degenerate segments of length 1e-6 or less, and falls back to the first segment if
        /// all of them are that short.
        /// </summary>
        public Vector3D StartTangent()
        {
            for (int i = 0; i < curves.Count; i++)
            {
                if (CurveLength(i) > 0.000001)
                {
                    return curves[i].StartTangent;
                }
            }

            return curves[0].StartTangent;
        }

        public Vector3D EndTangent()
        {
            for (int i = curves.Count - 1; i >= 0; i--)
            {
                if (CurveLength(i) > 0.000001)
                {
                    return curves[i].EndTangent;
                }
            }

            return curves[curves.Count - 1].EndTangent;
        }

        /// <summary>
        /// At a joint between two segments, returns the sum of the neighbouring end and start
        /// tangents times 0.5, which is not normalised. Inside a segment, it maps param onto the
        /// segment's domain.
        /// </summary>
        public Vector3D Tangent(double param)
        {
            if (param <= 0)
            {
                param = 0;
            }
            else if (param >= 1)
            {
                param = 1;
            }

            double clength = 0;
            for (int i = 0; i < curves.Count; i++)
            {
                var c = curves[i];
                double curveLength = CurveLengths[c];

                if (curveLength <= 0)
                {
                    continue;
                }

                double cg2 = (clength + curveLength) / Length;
                // The 1E-9 slack keeps param = 1 from missing the last segment through rounding of
                // the summed bounds.
                if (cg2 >= param - 1E-9)
                {
                    double g1 = clength / Length;
                    double g2 = (clength + curveLength) / Length;

                    double param2 = (param - g1) / (g2 - g1);

                    if (param2 < 0.000001)
                    {
                        // First point in this curve
                        var prev = GetNextNonZeroCurve(i, -1);
                        if (prev != null)
                        {
                            return (c.StartTangent + prev.EndTangent) * 0.5;
                        }
                        else
                        {
                            return c.StartTangent;
                        }
                    }
                    else if (param2 > 0.999999)
                    {
                        // Last point in this curve
                        var next = GetNextNonZeroCurve(i, 1);
                        if (next != null)
                        {
                            return (c.EndTangent + next.StartTangent) * 0.5;
                        }
                        else
                        {
                            return c.EndTangent;
                        }
                    }
                    else
                    {
                        double p = c.Domain.ParameterAt(param2);
                        return c.TangentAt(p);
                    }
                }

                clength += curveLength;
            }

            return curves[curves.Count - 1].TangentAt(curves[curves.Count - 1].Domain.Right);
        }

        // Return null if end of non-closed shape, or
        // a curve of nonzero length otherwise
        // The value returned is never the starting curve
        ICurve GetNextNonZeroCurve(int i, int inc)
        {
            // Read once because Closed recomputes the end points on every access.
            bool closed = Closed;
            for (int idx = i + inc; idx != i; idx += inc)
            {
                if (idx < 0) { if (!closed) return null; }
                if (idx >= EdgeCount) { if (!closed) return null; }

                // Once past either end on a closed path, the index wraps through BevAPI.Mod, so
                // the search can reach the far side; the loop stops when it comes back to i.
                idx = BevAPI.Mod(idx, EdgeCount);
                if (CurveLength(idx) > 0)
                {
                    return curves[idx];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns two new composites that meet at param; param of 0 or less, or 1 or more, pairs a
        /// copy of the whole with a zero-length line at the matching end.
        /// </summary>
        public List<CompCurve> Split(double param)
        {
            List<CompCurve> l = new List<CompCurve>();

            if (param <= 0)
            {
                l.Add(new CompCurve(new Line(StartPoint, StartPoint)));
                l.Add(new CompCurve(this));
                return l;
            }

            if (param >= 1)
            {
                l.Add(new CompCurve(this));
                l.Add(new CompCurve(new Line(EndPoint, EndPoint)));
                return l;
            }

            double clength = 0;

            var c1 = new List<ICurve>();
            var c2 = new List<ICurve>();

            foreach (var c in curves)
            {
                double curveLength = CurveLengths[c];

                double g1 = clength / Length;
                double g2 = (clength + curveLength) / Length;

                // Segments fully after param go to the second part and those fully before go to
                // the first; the one whose range contains param is cut. Example: lengths 3 and 1
                // at 0.875 keep the first whole and cut the second at g3 = 0.5.
                if (g1 > param)
                {
                    // The split is completely in c2
                    c2.Add(c);
                }
                else if (g2 < param)
                {
                    // The split is completely in c1
                    c1.Add(c);
                }
                else
                {
                    double g3 = (param - g1) / (g2 - g1);
                    var s = BevAPI.Split(c, c.Domain.ParameterAt(g3));

                    c1.Add(s[0]);
                    c2.Add(s[1]);
                }

                clength += curveLength;
            }

            // join is false so the pieces keep their order and direction.
            l.Add(new CompCurve(c1, false));
            l.Add(new CompCurve(c2, false));

            return l;
        }

        /// <summary>
        /// On a closed path, moves the seam to param by cutting there and adding the tail before
        /// the head; the old seam becomes an inner joint.
        /// </summary>
        public void ChangeStart(double param)
        {
            if (!Closed) return;
            if (param == 0) return;

            var s = Split(param);

            Clear();

            Add(s[1]);
            Add(s[0]);

            // Closes again with a closing line if the cut pieces no longer meet within Tolerance.
            if (!Closed) TryClose(Tolerance + 0.000001);
        }
        /// <summary>
        /// Indices wrap through BevAPI.Mod, which SubCurve uses to run past the last segment into
        /// the first.
        /// </summary>
        public ICurve Curve(int idx)
        {
            idx = BevAPI.Mod(idx, curves.Count);
            return curves[idx];
        }

        public double CurveLength(int idx)
        {
            return CurveLengths[Curve(idx)];
        }

        #endregion

        #region Properties


        public int EdgeCount
        {
            get
            {
                return curves.Count;
            }
        }

        #endregion

        #region Subcurves (Not for printing)

        /// <summary>
        /// Extracts a piece by start and signed length in global parameters; a negative length
        /// takes the stretch before paramstart, and the result is reversed at the end.
        /// </summary>
        public CompCurve SubCurve(double paramstart, double paramlength)
        {
            CompCurve ret = new CompCurve(1e-3);

            if (Length < 0.000001)
            {
                Point3D p = StartPoint;
                ret.Add(new Line(p, p));
                return ret;
            }
            else if (Math.Abs(paramlength) < 0.000000001)
            {
                Point3D p = Eval(paramstart);
                ret.Add(new Line(p, p));
                return ret;
            }

            // Semi-local coordinates here
            paramstart = paramstart - (int)paramstart;
            if (paramstart < 0)
                paramstart += 1;

            double paramlength2 = Math.Abs(paramlength);

            if (paramlength < 0)
            {
                // Example: start 0.1 with length -0.3 becomes -0.2 and then 0.8, so the walk goes
                // forward from 0.8 to 1.1, and the reversal restores the requested direction.
                paramstart -= paramlength2;
                paramstart = paramstart - (int)paramstart;
                if (paramstart < 0)
                    paramstart += 1;
            }

            // Now local coordinates in its own curve

            double len = Length;
            double start = paramstart * len;
            double end = (paramstart + paramlength2) * len;

            double dist = 0;
            int idx = 0;

            // Walks segments by arc length; because Curve wraps, an end past Length continues into
            // the first segment.
            while (true)
            {
                ICurve c = Curve(idx);
                double c_len = CurveLengths[c];

                if (dist + c_len <= start)
                {
                    idx += 1;
                    dist += c_len;
                    continue;
                }// Skip all sections

                // Only the first contributing segment is trimmed at the start; the tail piece then
                // takes the place of c.
                if (ret.EdgeCount <= 0)
                {
                    // Split the path into (return value) start part
                    // and start-delay part.

                    double ldist = dist + c_len - start;
                    // This equals (start - dist) / c_len, the fraction of the segment before
                    // start. Example: c_len 3, dist 0, start 1 gives 1/3.
                    ldist = 1.0 - ldist / c_len;

                    c.GetParamFromLength(c_len * ldist, out double glp);

                    var splitted1 = BevAPI.Split(c, glp);
                    dist += splitted1[0].Length();

                    c = (ICurve)(splitted1[1] as Entity).Clone();
                    c_len = c.Length();
                }

                // Segments wholly inside the range are added if longer than 1e-6; the segment
                // holding end is cut, its head is kept, and the walk ends.
                if (dist + c_len <= end)
                {
                    if (c_len > 0.000001) ret.Add(c);

                    idx += 1;
                }
                else
                {
                    double ldist = dist + c_len - end;
                    ldist = 1.0 - ldist / c_len;

                    c.GetParamFromLength(c_len * ldist, out double glp);

                    var splitted2 = BevAPI.Split(c, glp);

                    if (splitted2[0].Length() > 0.000001) ret.Add(splitted2[0]);

                    break; // Exit whole thing
                }

                dist += c_len;
            }

            if (paramlength < 0) ret.Reverse();

            return ret;
        }

        /// <summary>
        /// Cuts at paramend, then cuts the first piece at paramstart / paramend. Because parameters
        /// follow length, this re-expresses the start in the shorter curve. Example: 0.2 to 0.8
        /// cuts the [0, 0.8] piece at 0.25.
        /// </summary>
        public CompCurve SubCurve2(double paramstart, double paramend)
        {
            CompCurve ret = new CompCurve(Tolerance);

            if (Length < 0.000001)
            {
                Point3D p = StartPoint;
                ret.Add(new Line(p, p));
                return ret;
            }
            else if (BevAPI.Equals(paramstart, paramend, 0.000000001))
            {
                Point3D p = Eval(paramstart);
                ret.Add(new Line(p, p));
                return ret;
            }
            else if (Closed && Calc.Equals(paramstart, 0) && Calc.Equals(paramend, 1))
            {
                return new CompCurve(this);
            }

            var subcurve = Split(paramend)[0];
            double nParamstart = paramstart / paramend;

            return subcurve.Split(nParamstart)[1];
        }
        #endregion

        #region Closed etc

        // Gets a composite curve of arbitrary curves, joins them
        // together by matching points together
        public void Join()
        {
            // Grows a chain from the first segment until the source list is empty; every segment
            // is attached however far away it is. There must be at least one segment.
            List<ICurve> res = new List<ICurve>();

            res.Add(curves[0]);
            curves.RemoveAt(0);

            do ; while (FindNextAndRemove(res, curves));

            curves = res;
        }

        /// <summary>
        /// Finds the remaining curve whose end point lies closest to either end of the chain and
        /// attaches it, flipping it where needed. Strict comparisons make ties favour the earlier
        /// curve and the check order s1, s2, e1, e2.
        /// </summary>
        bool FindNextAndRemove(List<ICurve> res, List<ICurve> curves)
        {
            if (curves.Count <= 0) return false;

            int best = 0;
            double bestDist = double.MaxValue;
            Point3D first = res[0].StartPoint;
            Point3D last = res[res.Count - 1].EndPoint;

            int frontOrBack = -1;

            // Find smallest distance
            for (int i = 0; i < curves.Count; i++)
            {
                double s1 = first.DistanceTo(curves[i].StartPoint);
                double s2 = first.DistanceTo(curves[i].EndPoint);

                double e1 = last.DistanceTo(curves[i].StartPoint);
                double e2 = last.DistanceTo(curves[i].EndPoint);

                // Inverted to insert first in list
                if (s1 < bestDist)
                {
                    best = i;
                    bestDist = s1;
                    frontOrBack = 0;
                }

                if (s2 < bestDist)
                {
                    best = i;
                    bestDist = s2;
                    frontOrBack = 1;
                }

                if (e1 < bestDist)
                {
                    best = i;
                    bestDist = e1;
                    frontOrBack = 2;
                }

                if (e2 < bestDist)
                {
                    best = i;
                    bestDist = e2;
                    frontOrBack = 3;
                }
            }

            // Extract the curve from the list and
            // put it in the correct end (and reverse if necessary)

            ICurve c = curves[best];
            curves.RemoveAt(best);

            // Cases: 0 has the candidate's start at the chain start, so it is reversed and put
            // first; 1 has its end there, so it goes first as is; 2 is appended as is; 3 is
            // reversed and appended.
            if (frontOrBack == 0)
            {
                c.Reverse();
                res.Insert(0, c);
            }
            else if (frontOrBack == 1)
            {
                res.Insert(0, c);
            }
            else if (frontOrBack == 2)
            {
                res.Add(c);
            }
            else
            {
                c.Reverse();
                res.Add(c);
            }

            return true;
        }

        /// <summary>
        /// Both return clones, so changing the returned point does not move the curves.
        /// </summary>
        public Point3D StartPoint { get { return (Point3D)curves[0].StartPoint.Clone(); } }
        public Point3D EndPoint { get { return (Point3D)curves[curves.Count - 1].EndPoint.Clone(); } }
        /// <summary>
        /// A path with no length, such as a single point, never counts as closed.
        /// </summary>
        public bool Closed { get { return Length > 0.000001 && StartPoint.DistanceTo(EndPoint) < Tolerance; } }

        /// <summary>
        /// Adds a closing line only if the gap exceeds tol, and the result is still judged against
        /// Tolerance.
        /// </summary>
        public bool TryClose(double tol)
        {
            if (StartPoint.DistanceTo(EndPoint) > tol)
                Add(new Line(EndPoint, StartPoint));

            return Closed;
        }

        /// <summary>
        /// Reverses both the order and each segment, so the start and end swap while lengths and
        /// keys stay the same.
        /// </summary>
        public void Reverse()
        {
            curves.Reverse();

            foreach (var c in curves)
                c.Reverse();
        }

        #endregion

        #region Extra

        // Do not modify curve, its data is copies
        public CompositeCurve ToCompositeCurve()
        {
            // Clones each segment so the returned CompositeCurve shares no entities with this
            // path.
            List<ICurve> c = new List<ICurve>();

            foreach (var b in curves)
                c.Add((ICurve)(b as Entity).Clone());

            return new CompositeCurve(c, false);
        }

        /// <summary>
        /// Samples each segment at deviation acc and pairs each vertex with its global parameter.
        /// The local value comes from the vertex's U when it carries one, and from projection
        /// otherwise.
        /// </summary>
        public List<KeyValuePair<Point3D, double>> Flatten(double acc)
        {
            var ret = new List<KeyValuePair<Point3D, double>>();

            // A path with no length returns its start point at parameter 0, which avoids dividing
            // by Length in ToGlobalParam.
            if (Length <= 0)
            {
                ret.Add(new KeyValuePair<Point3D, double>(StartPoint, 0));
                return ret;
            }

            for (int i = 0; i < EdgeCount; i++)
            {
                var c = curves[i];

                (c as Entity).Regen(acc);
                foreach (var p in (c as Entity).Vertices)
                {
                    double pu = 0;

                    if (p is PointU)
                    {
                        pu = (p as PointU).U;
                    }
                    else if (p is PointTangentU)
                    {
                        pu = (p as PointTangentU).U;
                    }
                    else
                    {
                        c.Project(p, out pu);
                    }

                    ret.Add(new KeyValuePair<Point3D, double>(new Point3D(p.X, p.Y, p.Z), ToGlobalParam(i, pu)));
                }
            }

            return ret;
        }

        /// <summary>
        /// Like Flatten but returns only the points, with vertices at segment joints listed once
        /// per segment.
        /// </summary>
        public List<Point3D> Flatten2(double acc)
        {
            var ret = new List<Point3D>();

            for (int i = 0; i < EdgeCount; i++)
            {
                (curves[i] as Entity).Regen(acc);

                foreach (var p in (curves[i] as Entity).Vertices)
                {
                    ret.Add(new Point3D(p.X, p.Y, p.Z));
                }
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds the segment list without zero-length pieces, through a fresh composite so the
        /// cached lengths, longest segment and extents are recomputed.
        /// </summary>
        internal void Clean()
        {
            bool closed = Closed; // Do a copy when getting property

            var t = new CompCurve(Tolerance);

            for (int i = 0; i < EdgeCount; i++)
            {
                if (CurveLength(i) > 0) t.Add(Curve(i));
            }

            // The closing gap allowed is twice Tolerance, so joints that drifted slightly still
            // close.
            if (closed) t.TryClose(Tolerance * 2);     // So that split works and the links are restored

            curves = t.curves;

            CurveLengths = t.CurveLengths;
            CurveParams = t.CurveParams;
            LongestCurve = t.LongestCurve;
            Extents = t.Extents;
        }

        #endregion
    }


}
