/*
 * Lets the user tune and preview how a toolpath is reworked for the machine, and also offers a
 * static Optimize that runs the same kind of processing from machine settings alone, with no
 * window. The toolpath is a list of Point3DVec points, each describing the segment to the next
 * point through its position, optional arc point (ArcPos), cut direction and Feed/Feed2. Apply
 * shows the form modally; the load handler draws the input and copies machine settings into the
 * edit controls, and button2 runs the ticked steps on a copy of the input and redraws it. Both
 * routes share one order: optional feed fitting, SplitFLIN, SplitArcs, RemoveShortSegments,
 * setting Feed2, then dropping near-straight arc points. Whatever PlotToolpath last drew is what
 * Apply returns on OK.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX;
using devDept.Eyeshot.Entities;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Point3DVec = Cam2d2.PrepCut3d.Point3DVec;
using System.Linq;

namespace Cam2d2
{
    public partial class OptimizeToolpathForm : Form
    {
        /// <summary>
        /// Input path as passed to the constructor; button2 copies it before working, so repeated
        /// runs start from the same points.
        /// </summary>
        private List<Point3DVec> toolpath;
        /// <summary>
        /// Set by PlotToolpath to the list it draws, so after load it refers to the input list
        /// itself until button2 produces a new one; Apply reads it after an OK close.
        /// </summary>
        public List<Point3DVec> result_toolpath;
        private bool isTac;
        private bool isTube;
        /// <summary>
        /// Machine settings fetched once in the constructor; read by the load handler, SplitFLIN,
        /// IsDecEqual, DoDivideSegment and TiltForward.
        /// </summary>
        private Machine2 mac;

        /// <summary>
        /// One cut-direction line per toolpath point, in the same order as the rows of listBox1, so
        /// a list index is also an index here.
        /// </summary>
        private List<Entity> Ents = new List<Entity>();

        public OptimizeToolpathForm(List<Point3DVec> toolpath, bool isTac, bool isTube)
        {
            // Must come first: model1 is created inside InitializeComponent, and the Eyeshot setup
            // and camera change below need it.
            InitializeComponent();
            this.toolpath = toolpath;
            Eyeshot.InitEyeshot(model1);
            model1.ActiveViewport.Camera.ProjectionMode = projectionType.Orthographic;
            Material2 mat;
            // The material output is not kept; only the machine is stored.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            this.isTac = isTac;
            this.isTube = isTube;
        }

        /// <summary>
        /// Returns null when the dialog is closed with anything but OK; the form is disposed only
        /// after result_toolpath has been read.
        /// </summary>
        public static List<Point3DVec> Apply(List<Point3DVec> toolpath, bool isTac, bool isTube)
        {
            using (OptimizeToolpathForm f = new OptimizeToolpathForm(toolpath, isTac, isTube))
            {
                if (f.ShowDialog() == DialogResult.OK)
                    return f.result_toolpath;
                else
                    return null;
            }
        }

        /// <summary>
        /// Draws every segment, built from a point's Position, its ArcPos and the next Position, as
        /// a 2D arc through CadAPI in colour col.
        /// </summary>
        static void Plot(List<Point3DVec> abrpoints, int col)
        {
            for (int i = 1; i < abrpoints.Count; i++)
            {
                Arc3d a = new Arc3d(abrpoints[i - 1].Position, abrpoints[i - 1].ArcPos, abrpoints[i].Position);
                CadAPI.AddArc(a.ToArc2d(), col);
            }
        }

        /// <summary>
        /// Applies the machine-driven pipeline to a copy of toolpath and returns the new list. Feed
        /// splitting runs only in ByCNC speed mode; subdivision and short-segment removal always
        /// run; Feed2 is then set per speed mode, and arc points whose sagitta is below the
        /// vectorizing accuracy are cleared. is2d and cut enable cutter-compensation trimming
        /// inside SplitArcs.
        /// </summary>
        public static List<Point3DVec> Optimize(List<Point3DVec> toolpath, bool isTac, bool isTube, bool is2d = false, PrepCut cut = null)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);


            List<Point3DVec> res = new List<Point3DVec>();
            // Point copies keep the caller's list apart from the edits below, though SplitArcs
            // still clears ArcPos on these copies.
            foreach (Point3DVec p2d in toolpath)
                res.Add(new Point3DVec(p2d));

            HeadDefinition head = mac.GetHeadDefinition();
            Vector3d v3 = head.MajorAxis.Direction;
            // SplitArcs reads ToolpathOptimizerTiltChange for its tilt limit, so the head's own
            // limit is written here before that call.
            mac.ToolpathOptimizerTiltChange = head.MaxTiltChange;
            // True when the head's major axis lies within 1e-5 rad of +Z; SplitArcs receives it as
            // VerticalSingularity, which loosens its angle rules.
            bool FaceMillVert = v3.Angle(new Vector3d(0, 0, 1)) < 0.00001;

            if (mac.SpeedMode == SpeedMode.ByCNC)
            {
                res = SplitFLIN(res, mac);
            }

            res = SplitArcs(res, isTube, isTac, mac, is2d, cut, FaceMillVert);
            res = RemoveShortSegments(res, mac.MinLineLength, is2d);

            // ByMachine ramps the feed across each segment: a point's Feed2 takes the next point's
            // Feed, and the last point keeps its own Feed2. Otherwise each segment runs at a
            // constant feed.
            if (mac.SpeedMode == SpeedMode.ByMachine)
                for (int i = 1; i < res.Count; i++)
                    res[i - 1].Feed2 = res[i].Feed;
            else
                for (int i = 0; i < res.Count; i++)
                    res[i].Feed2 = res[i].Feed;

            // Remove unnecessary arcs from toolpath
            for (int i = 1; i < res.Count; i++)
            {
                Arc3d a = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                // The arc point is dropped when the distance from the chord midpoint to the arc
                // midpoint (the sagitta) is below VectorizingAcc and the bulge is within 0.01 of
                // zero.
                if (!a.Linear && new Line3d(a.StartPoint, a.EndPoint).MidPoint.Distance(a.MidPoint) < mac.VectorizingAcc && Calc.Equals(0, a.Bulge, 0.01))
                    res[i - 1].ArcPos = null;
            }
            return res;
        }

        /// <summary>
        /// Redraws t and makes it the current result. Each point gets a red line from Position back
        /// along CutDir, matching its list row; segments are blue lines, green arcs, or cyan lines
        /// when arc construction throws. The labels show the point count, the smallest distance
        /// between consecutive points and the largest cut-direction change in degrees.
        /// </summary>
        void PlotToolpath(List<Point3DVec> t)
        {
            result_toolpath = t;
            label2.Text = ad.ajm.fzn() + t.Count.ToString();
            model1.Entities.Clear();
            listBox1.Items.Clear();
            Ents.Clear();
            for (int i = 0; i < t.Count; i++)
            {
                // Each row shows Feed and Feed2 of one point.
                listBox1.Items.Add(t[i].Feed.ToString(ad.ajm.ecf()) + ad.ajm.fzo() + t[i].Feed2.ToString(ad.ajm.ecf()));
                Point3d s = t[i].Position;
                Vector3d v = t[i].CutDir;
                Point3d e = s - v;
                Line l = new Line(s.x, s.y, s.z, e.x, e.y, e.z);
                model1.Entities.Add(l, System.Drawing.Color.Red);
                Ents.Add(l);
            }

            // With fewer than two points the loop never runs, so the label shows double.MaxValue
            // and a tilt of 0.
            double MinPointDis = double.MaxValue;
            double MaxTiltChange = 0;
            for (int i = 1; i < t.Count; i++)
            {
                Point3d p0 = t[i - 1].Position;
                Point3d p1 = t[i].Position;

                // Angle in radians between consecutive cut directions; converted to degrees only
                // for the label.
                double ab = t[i - 1].CutDir.Angle(t[i].CutDir);
                if (ab > MaxTiltChange)
                    MaxTiltChange = ab;

                double dist = p0.Distance(p1);
                if (dist < MinPointDis)
                    MinPointDis = dist;

                Point3d pc = t[i - 1].ArcPos;
                Point3D ps = new Point3D(p0.x, p0.y, p0.z);
                Point3D pd = new Point3D(p1.x, p1.y, p1.z);
                Entity e;
                System.Drawing.Color c = System.Drawing.Color.Blue;
                if (pc != null)
                {
                    Point3D pa = new Point3D(pc.x, pc.y, pc.z);
                    try
                    {
                        // Any exception from building the arc, such as collinear points, falls
                        // back to a straight cyan line so the drawing still completes.
                        e = new Arc(ps, pa, pd, false);
                        c = System.Drawing.Color.Green;
                    }
                    catch
                    {
                        e = new Line(ps, pd);
                        c = System.Drawing.Color.Cyan;
                    }
                }
                else
                    e = new Line(ps, pd);

                e.LineWeightMethod = colorMethodType.byLayer;
                e.LineWeight = 3;
                model1.Entities.Add(e, c);
            }

            label3.Text = ad.ajm.fzp() + MinPointDis.ToString(ad.ajm.dud());
            label4.Text = ad.ajm.fzq() + (MaxTiltChange * 180 / Math.PI).ToString(ad.ajm.ece());
            model1.Invalidate();

        }

        /// <summary>
        /// Plotting before ZoomFit lets the fit cover the drawn entities. Most edit controls take
        /// machine values; VectorizingAngle, ZDiff2DArc, FeedChange and MaxTiltChange get fixed
        /// defaults, and TiltChange keeps its designer value of 5.
        /// </summary>
        private void OptimizeToolpathForm_Load(object sender, EventArgs e)
        {
            PlotToolpath(toolpath);
            model1.ZoomFit();
            VectorizeAll.Checked = mac.FlattenAllArcs;
            // FLIN ticked means ByMachine speed mode, which mirrors Optimize: ByCNC there and an
            // unticked FLIN here both call SplitFLIN.
            FLIN.Checked = mac.SpeedMode == SpeedMode.ByMachine;
            ControllerAngleInterpolation.Checked = mac.ControllerAngleInterpolation;

            DivideLongObjects.Checked = mac.DivideLongObjects;
            LongestLine.Value = mac.LongestLine;
            ShortestLine.Value = mac.MinLineLength;

            VectorizingAccuracy.Value = mac.VectorizingAcc;
            VectorizingAngle.Value = 3;

            LargestSegmentAngle.Value = mac.LargestSegmentAngle;
            ShortestChorda.Value = mac.MinChordLength;

            LargestRadius.Value = mac.MaxRadius;
            ZDiff2DArc.Value = 0.01;

            // FeedChange is a percentage; button2 multiplies it by 0.01, so 10 means a 10 % feed
            // spread.
            FeedChange.Value = 10;
            GeometricAccuracy.Value = mac.VectorizingAcc;
            MaxTiltChange.Value = 5;

        }

        /// <summary>
        /// Restores the unmodified input in the view and in result_toolpath.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            PlotToolpath(toolpath);
        }

        /// <summary>
        /// Runs the steps whose boxes are ticked, in a fixed order, on point copies of the input
        /// and shows the result. The order matters: FeedOptimize merges points before SplitFLIN and
        /// SplitArcs add new ones, and RemoveShortSegments runs after splitting so it can clean up
        /// tiny pieces.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            List<Point3DVec> res = new List<Point3DVec>();
            foreach (Point3DVec p2d in toolpath)
                res.Add(new Point3DVec(p2d));

            if (checkBox1.Checked)
                res = FeedOptimize(res, FeedChange.Value * 0.01, MaxTiltChange.Value, GeometricAccuracy.Value);

            if (!FLIN.Checked)
                res = SplitFLIN(res, mac);

            if (checkBox3.Checked)
                res = SplitArcs(res);

            if (checkBox2.Checked)
                res = RemoveShortSegments(res, ShortestLine.Value, false);

            if (FLIN.Checked)
                for (int i = 1; i < res.Count; i++)
                    res[i - 1].Feed2 = res[i].Feed;
            else
                for (int i = 0; i < res.Count; i++)
                    res[i].Feed2 = res[i].Feed;

            // Remove unnecessary arcs from toolpath
            if (checkBox4.Checked)
            {
                for (int i = 1; i < res.Count; i++)
                {
                    Arc3d a = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                    // Same sagitta and bulge test as in Optimize, but with a fixed 0.01 tolerance
                    // instead of the machine's vectorizing accuracy.
                    if (!a.Linear && new Line3d(a.StartPoint, a.EndPoint).MidPoint.Distance(a.MidPoint) < 0.01 && Calc.Equals(0, a.Bulge, 0.01))
                        res[i - 1].ArcPos = null;
                }
            }

            if (checkBox5.Checked)
            {
                // HeadMinTilt is in degrees, TiltForward works in radians.
                TiltForward(res,mac.HeadMinTilt*Constants.DegreesToRadians);
            }

            PlotToolpath(res);
        }
        /// <summary>
        /// For each point, takes the travel direction d at that point and measures the angle
        /// between CutDir and the plane through the point with normal d. When that angle is below
        /// tilt, CutDir is rotated by the full tilt about d × Z, not only by the shortfall; for
        /// example, with tilt 5° and a measured 2°, the rotation is 5°.
        /// </summary>
        private void TiltForward(List<Point3DVec> pts, double tilt)
        {
            for (int i0 = 0; i0 < pts.Count; i0++)
            {
                Vector3d d = GetCutDir(pts, i0);
                d.Normalize();
                Plane3d pl = new Plane3d(pts[i0].Position, d);
                if (pl.Angle(pts[i0].CutDir) < tilt)
                {
                    Vector3d v1 = d.Cross(Vector3d.ZAxis);
                    pts[i0].CutDir = pts[i0].CutDir.GetRotated(tilt, v1, false);
                }
            }
        }
        /// <summary>
        /// Returns the travel direction at point i: the end tangent of the nearest non-zero-length
        /// segment ending at or before i, or else the start tangent of the first non-zero-length
        /// segment from i on. When every segment has zero length both stay null and the call on
        /// after throws.
        /// </summary>
        private Vector3d GetCutDir(List<Point3DVec> res, int i)
        {
            Arc3d before = null;
            Arc3d after = null;
            for (int i0 = i - 1; i0 >= 0; i0--)
            {
                Arc3d a = new Arc3d(res[i0].Position, res[i0].ArcPos, res[i0 + 1].Position);
                if (a.Length > 0)
                {
                    before = a;
                    break;
                }
            }
            for (int i0 = i; i0 < res.Count - 1; i0++)
            {
                Arc3d a = new Arc3d(res[i0].Position, res[i0].ArcPos, res[i0 + 1].Position);
                if (a.Length > 0)
                {
                    after = a;
                    break;
                }
            }
            if (before == null)
                return after.Tangent(0);
            return before.Tangent(1);
        }
        /// <summary>
        /// Subdivides every segment so it meets the machine's limits. For each segment the piece
        /// length is the smallest of: LongestLine when dividing long objects, the
        /// largest-segment-angle length, the flattening chord length, and the tilt-change length,
        /// then raised to at least MinLineLength. If that is not shorter than the sweep length the
        /// segment is kept whole; otherwise it is cut into floor(length / piece) parts. Example:
        /// sweep 100, LongestLine 30 gives piece 30 and 3 splits. The last input point is appended
        /// at the end.
        /// </summary>
        private static List<Point3DVec> SplitArcs(List<Point3DVec> pts, bool istube, bool isTac, Machine2 mac, bool is2d, PrepCut cut, bool VerticalSingularity)
        {
            int cnt = pts.Count;
            if (cnt < 2)
                return pts;

            Point3DVec prevpt = pts[0];
            Point3DVec prevprevpt = null;
            List<Point3DVec> res = new List<Point3DVec>();
            for (int i = 1; i < cnt; i++)
            {
                Point3DVec pt = pts[i];
                // Null on the last segment; only compensation trimming looks at it.
                Point3DVec nextpt = i + 1 < cnt ? pts[i + 1] : null;
                double abstilt = CalcAbsoluteTilt3d5x(prevpt, pt);
                // In 2D mode the tool is treated as vertical, so tilt-based angle rules never
                // tighten.
                if (is2d)
                    abstilt = 0;

                Arc3d geometry = new Arc3d(prevpt.Position, prevpt.ArcPos, pt.Position);
                // Clears ArcPos on the input point itself, so the caller's list also loses arc
                // points of straight segments.
                if (geometry.Linear) prevpt.ArcPos = null;

                double startt = 0, endt = 1;
                if (is2d)
                {
                    // Argument order shifts the names: the callee's prevpt/nextpt/nextnextpt
                    // receive prevpt, pt and nextpt here.
                    GetCompensationStartEndParams(cut, prevprevpt, prevpt, pt, nextpt, mac, out startt, out endt);
                }

                // The part of the segment between startt and endt, rebuilt from its trimmed end
                // points and start tangent; all length and angle limits are measured on this part.
                Arc3d sweepgeometry = new Arc3d(geometry.Eval(startt), geometry.Eval(endt), geometry.Tangent(startt));
                bool flatten = false;
                double sweeplength = sweepgeometry.Length;

                double subdivlength = sweeplength;
                // Planar means start, middle and end z agree within 0.01; a non-planar arc is
                // passed as forceFlatten below.
                bool planar2darc = Calc.Equals(geometry.StartPoint.z, geometry.EndPoint.z, 0.01) && Calc.Equals(geometry.StartPoint.z, geometry.MidPoint.z, 0.01);
                // The flatten value set here is overwritten by DivideLengthFlattening; what keeps
                // the tube rule is planar2darc = false, which forces flattening of every
                // non-straight segment.
                if (istube)
                {
                    flatten = true;
                    planar2darc = false;
                }

                double sld;
                if (mac.DivideLongObjects && DivideLengthLongSegments(sweepgeometry.Length, mac.LongestLine, out sld))
                    subdivlength = Math.Min(subdivlength, sld);

                if (DivideLengthLargestSegmentAngle(sweepgeometry.SweepAngle, sweepgeometry.Length, out sld, abstilt, isTac, mac.LargestSegmentAngle * Constants.DegreesToRadians, mac.ControllerAngleInterpolation, VerticalSingularity))
                    subdivlength = Math.Min(subdivlength, sld);

                if (DivideLengthFlattening(sweepgeometry.To2dArc(), isTac, abstilt, !planar2darc, out sld, out flatten, mac.ToolpathOptimizerVecAngAcc * Constants.DegreesToRadians, mac.VectorizingAcc, mac.MaxRadius, mac.FlattenAllArcs, mac.FlattenBevelArcs || mac.RTCPUse))
                    subdivlength = Math.Min(subdivlength, sld);

                // Tilt-change subdivision applies only when the controller does not interpolate
                // angles itself, and for arcs only when the head axis is not vertical.
                if (!mac.ControllerAngleInterpolation)
                    if (geometry.Linear || !VerticalSingularity)
                    {
                        if (DivideLengthMaximumToolpathAngle(prevpt, pt, sweepgeometry, out sld, mac.ToolpathOptimizerTiltChange * Constants.DegreesToRadians))
                            subdivlength = Math.Min(subdivlength, sld);
                    }
                subdivlength = Math.Max(mac.MinLineLength, subdivlength);
                if (subdivlength >= sweeplength)
                {
                    if (flatten)
                    {
                        Point3DVec pt2 = new Point3DVec(prevpt);
                        pt2.ArcPos = null;
                        res.Add(pt2);
                    }
                    else if (!geometry.Linear && IsDecEqual(geometry.StartPoint, geometry.EndPoint, mac))
                    {
                        Point3DVec pt2 = new Point3DVec(prevpt);
                        pt2.ArcPos = null;
                        res.Add(pt2);
                    }
                    else
                        res.Add(prevpt);
                }
                else
                {
                    double numsplits = Math.Floor(sweepgeometry.Length / subdivlength);

                    if (numsplits < 1.0)
                        numsplits = 1;

                    DoDivideSegment(numsplits, startt, endt, geometry, prevpt, pt, res, flatten, mac);
                }
                // prevprevpt keeps the previous segment available for compensation trimming at the
                // next start.
                prevprevpt = prevpt;
                prevpt = pt;
            }
            if (res.Count > 0)
                res.Add(prevpt);

            return res;
        }

        /// <summary>
        /// When true, compensation is left to the machine side and the path is not trimmed:
        /// InternalToolCompensationI below 2, or any bevel mode other than DeprecatedTop.
        /// </summary>
        private static bool UseInternalCompensation(PrepCut cut, Machine2 m)
        {
            return (m.InternalToolCompensationI < 2
                    || cut.bevel != BevelMode.DeprecatedTop);
        }

        /// <summary>
        /// Finds the parameters on the current segment where the tool-offset copies of it and its
        /// neighbours meet, so only that stretch is subdivided. The offset is half of
        /// MaxToolDiameter, signed like cut.ParametricLength; for example, diameter 10 and a
        /// negative length give −5. Without a neighbour the full end (0 or 1) is used, and an
        /// inverted pair falls back to 0 and 1.
        /// </summary>
        private static void GetCompensationStartEndParams(PrepCut cut, Point3DVec prevprevpt, Point3DVec prevpt, Point3DVec nextpt, Point3DVec nextnextpt, Machine2 mac,
            out double startt, out double endt)
        {
            double offs = mac.MaxToolDiameter * Math.Sign(cut.ParametricLength);
            offs *= 0.5;

            // No trimming for a zero offset, internal compensation or compensation turned off.
            if (Math.Abs(offs) < 0.000001
                || UseInternalCompensation(cut, mac)
                || cut.Compensation == Compensation.Off)
            {
                startt = 0;
                endt = 1;
                return;
            }

            Arc2d sa = new Arc3d(prevpt.Position, prevpt.ArcPos, nextpt.Position).ToArc2d();
            if (prevprevpt == null)
                startt = 0;
            else
            {
                Arc2d prevsa = new Arc3d(prevprevpt.Position, prevprevpt.ArcPos, prevpt.Position).ToArc2d();
                startt = GetIntersectionParam(prevsa, sa, offs, 0, false);
            }
            if (nextnextpt == null)
                endt = 1;
            else
            {
                Arc2d psa = new Arc3d(nextpt.Position, nextpt.ArcPos, nextnextpt.Position).ToArc2d();
                endt = GetIntersectionParam(sa, psa, offs, 1, true);
            }

            if (startt > endt)
            {
                startt = 0;
                endt = 1;
            }
        }

        /// <summary>
        /// Offsets both arcs by signedDist, intersects them, and returns the parameter of the
        /// meeting point on a1 or a2. No intersection returns _default; with two intersections, the
        /// one nearer a1's end, the shared joint, is chosen.
        /// </summary>
        private static double GetIntersectionParam(Arc2d a1, Arc2d a2, double signedDist, double _default, bool paramOnA1)
        {
            a1 = a1.Offset(signedDist);
            a2 = a2.Offset(signedDist);
            Point2d p1, p2;
            int res = Intersect2d.ArcArc(a1, a2, out p1, out p2);
            if (res == 0)
                return _default;
            if (res == 1)
            {
                if (paramOnA1)
                    return a1.Param(p1);
                else
                    return a2.Param(p1);
            }
            if (a1.End.Distance(p2) < a1.End.Distance(p1))
                p1 = p2;

            if (paramOnA1)
                return a1.Param(p1);
            else
                return a2.Param(p1);
        }

        /// <summary>
        /// Form-driven copy of the static SplitArcs: limits come from the edit controls instead of
        /// the machine, there is no compensation trimming, the head is never treated as vertical,
        /// VectorizeAll drives both flatten-all and bevel flattening, and the planar test uses the
        /// ZDiff2DArc tolerance. IsDecEqual and DoDivideSegment still use the machine's decimals.
        /// </summary>
        private List<Point3DVec> SplitArcs(List<Point3DVec> pts, bool istube = false, bool isTac = false)
        {
            int cnt = pts.Count;
            if (cnt < 2)
                return pts;

            Point3DVec prevpt = pts[0];
            List<Point3DVec> res = new List<Point3DVec>();
            for (int i = 1; i < cnt; i++)
            {
                Point3DVec pt = pts[i];
                double abstilt = CalcAbsoluteTilt3d5x(prevpt, pt);

                Arc3d geometry = new Arc3d(prevpt.Position, prevpt.ArcPos, pt.Position);
                if (geometry.Linear)
                    prevpt.ArcPos = null;

                bool flatten = false;
                double sld;
                double subdivlength = geometry.Length;

                bool planar2darc = Calc.Equals(geometry.StartPoint.z, geometry.EndPoint.z, ZDiff2DArc.Value) && Calc.Equals(geometry.StartPoint.z, geometry.MidPoint.z, ZDiff2DArc.Value);
                if (istube)
                {
                    flatten = true;
                    planar2darc = false;
                }

                if (DivideLongObjects.Checked && DivideLengthLongSegments(geometry.Length, LongestLine.Value, out sld))
                    subdivlength = Math.Min(subdivlength, sld);

                if (DivideLengthLargestSegmentAngle(geometry.SweepAngle, geometry.Length,
                                                    out sld, abstilt, isTac, LargestSegmentAngle.Value * Constants.DegreesToRadians,
                                                    ControllerAngleInterpolation.Checked,
                                                    false))
                    subdivlength = Math.Min(subdivlength, sld);

                if (DivideLengthFlattening(geometry.To2dArc(), isTac, abstilt, !planar2darc, out sld, out flatten, VectorizingAngle.Value * Constants.DegreesToRadians, VectorizingAccuracy.Value, LargestRadius.Value, VectorizeAll.Checked, VectorizeAll.Checked))
                    subdivlength = Math.Min(subdivlength, sld);

                if (!ControllerAngleInterpolation.Checked)
                    if (DivideLengthMaximumToolpathAngle(prevpt, pt, geometry, out sld, TiltChange.Value * Constants.DegreesToRadians))
                        subdivlength = Math.Min(subdivlength, sld);

                subdivlength = Math.Max(ShortestLine.Value, subdivlength);

                if (subdivlength >= geometry.Length)
                {
                    if (flatten)
                    {
                        Point3DVec pt2 = new Point3DVec(prevpt);
                        pt2.ArcPos = null;
                        res.Add(pt2);
                    }
                    else if (!geometry.Linear && IsDecEqual(geometry.StartPoint, geometry.EndPoint, mac))
                    {
                        Point3DVec pt2 = new Point3DVec(prevpt);
                        pt2.ArcPos = null;
                        res.Add(pt2);
                    }
                    else
                        res.Add(prevpt);
                }
                else
                {
                    double numsplits = Math.Floor(geometry.Length / subdivlength);

                    if (numsplits < 1.0)
                        numsplits = 1;

                    DoDivideSegment(numsplits, 0, 1, geometry, prevpt, pt, res, flatten, mac);
                }
                prevpt = pt;
            }
            if (res.Count > 0)
                res.Add(prevpt);

            return res;
        }
        /// <summary>
        /// For a straight segment, splits by how much the cut direction turns: n = ceil(angle /
        /// maxang), piece = length / n. Example: 12° over 30 mm with a 5° limit gives n = 3 and 10
        /// mm pieces. For an arc, FlattenByAngle collects piece lengths; one piece means no split,
        /// otherwise the shortest piece is used.
        /// </summary>
        private static bool DivideLengthMaximumToolpathAngle(Point3DVec prevpt, Point3DVec nextpt, Arc3d a, out double subDivLength, double maxang)
        {
            if (a.Linear)
            {
                double vang = prevpt.CutDir.Angle(nextpt.CutDir);
                subDivLength = a.Length;
                if (vang < maxang)
                    return false;
                double nsubdiv = Math.Max(1,Math.Ceiling(vang / maxang));
                subDivLength = a.Length / nsubdiv;
                return true;
            }
            List<double> res = new List<double>();
            FlattenByAngle(a,prevpt.CutDir,nextpt.CutDir,prevpt.CutDir,nextpt.CutDir,0,1,res, maxang);
            subDivLength = a.Length;
            if (res.Count <= 1)
                return false;
            foreach(double le in res)
                if (le < subDivLength)
                    subDivLength = le;
            return true;
        }

        /// <summary>
        /// Bisects the parameter range [par1, par2]. a1 and a2 stay the segment's end directions
        /// used for interpolation, while v1 and v2 are the directions at the current interval's
        /// ends. An interval whose end and middle directions are all within maxang adds its length
        /// once and stops; otherwise each half that turns too far recurses and the other half adds
        /// its length. The closing add can record an extra, longer length, which does not affect
        /// the caller since it keeps the minimum.
        /// </summary>
        private static void FlattenByAngle(Arc3d a, Vector3d a1, Vector3d a2, Vector3d v1, Vector3d v2, double par1, double par2, List<double> res, double maxang)
        {
            double mid = (par1 + par2) * .5;
            Vector3d vm = a.InterpolateVectors(a1, a2, mid, false, true);
            double anglem1 = v1.Angle(vm);
            double anglem2 = v2.Angle(vm);
            double angle12 = v1.Angle(v2);
            if (anglem1 <= maxang && anglem2 <= maxang && angle12 <= maxang)
            {
                res.Add(a.Length * (par2 - par1));
                return;
            }
            if (anglem1 > maxang)
            {
                FlattenByAngle(a, a1, a2, v1, vm, par1, mid, res, maxang);
            }
            else
            {
                res.Add(a.Length * (mid - par1));
            }
            if (anglem2 > maxang)
            {
                FlattenByAngle(a, a1, a2, vm, v2, mid, par2, res, maxang);
            }
            else
            {
                res.Add(a.Length * (par2 - mid));
            }
            if (v1.Angle(v2) <= maxang)
                res.Add(a.Length * (par2 - par1));
        }

        /// <summary>
        /// Decides whether an arc must be turned into lines and how long each chord may be.
        /// Flattening is forced by the caller, by flatten-all, by bevel flattening on a tilted or
        /// Tac path, or by a radius above maxradius. The chord tolerance is acc, tightened to r −
        /// r·cos(2·maxSegmentAngle) for angles below 90° and floored at 1e-4. Example: r 10, acc
        /// 0.01 gives a chord angle of 2·acos(0.999) ≈ 0.0894 rad and a piece length of about
        /// 0.894.
        /// </summary>
        internal static bool DivideLengthFlattening(Arc2d subSegment, bool isTac, double abstilt, bool forceFlatten, out double subDivLength, out bool doFlatten, double maxSegmentAngle, double acc, double maxradius, bool flattenallarcs, bool flattenbevelarcs)
        {
            doFlatten = false;
            if (subSegment.Linear)
            {
                subDivLength = 0;
                return false;
            }
            if (forceFlatten || flattenallarcs || (flattenbevelarcs && abstilt > 1e-3))
                doFlatten = true;

            if (isTac && flattenbevelarcs)
                doFlatten = true;

            if (!doFlatten && subSegment.Radius > maxradius)
                doFlatten = true;

            if (doFlatten)
            {
                double currentAcc = acc;
                double radius = subSegment.Radius;
                if (maxSegmentAngle < Math.PI / 2)
                {
                    double acc2 = radius - radius * Math.Cos(2 * maxSegmentAngle);
                    if (currentAcc > acc2)
                        currentAcc = acc2;
                }
                if (currentAcc < 0.0001)
                    currentAcc = 0.0001;

                // Keeps 1 − acc/r from going below 0 for tiny radii, where acos would return NaN;
                // the length below still uses the true radius.
                if (radius < currentAcc)
                    radius = currentAcc;

                double headangl = 2 * Math.Acos(1.0 - currentAcc / radius);
                subDivLength = subSegment.Radius * headangl;
                return true;
            }
            else
            {
                subDivLength = 0;
                return false;
            }
        }

        /// <summary>
        /// Emits the points of one segment cut at evenly spaced parameters, leaving out its end
        /// point, which the next segment or the final append supplies. The list holds 0, startt,
        /// startt + k·step for k = 0..n, endt and 1, with repeats removed. Example: 3 splits,
        /// startt 0, endt 1: step 0.25, giving 0, 0.25, 0.5, 0.75, 1 and four pieces.
        /// </summary>
        private static void DoDivideSegment(double numSplits, double startt, double endt,
            Arc3d geometry, Point3DVec prevpt, Point3DVec nextpt, List<Point3DVec> res, bool doFlatten, Machine2 mac)
        {
            if (numSplits < 0.9999)
            {
                res.Add(prevpt);
                return;
            }
            int n = (int)(numSplits + 0.5);
            double splittdiff = (endt - startt) / (numSplits + 1);

            Point3DVec prevpt2 = new Point3DVec(prevpt);
            double prevt = 0;
            double t1 = splittdiff;

            List<double> ts = new List<double>();
            ts.Add(0);
            ts.Add(startt);
            for (int i = 0; i <= n; i++)
                ts.Add(startt + splittdiff * i);
            ts.Add(endt);
            ts.Add(1);

            ts = Calc.Unique(ts, 1e-6);
            for (int i = 1; i < ts.Count; i++)
            {
                t1 = ts[i];
                Point3d p1 = geometry.Eval(t1);
                Point3DVec pt = new Point3DVec(prevpt);
                pt.Position = p1;
                // Each new point inherits the segment's fields and gets its cut direction by
                // interpolating along the arc, or straight-line interpolation when the start point
                // asks for it.
                pt.CutDir = geometry.InterpolateVectors(prevpt.CutDir, nextpt.CutDir, t1, true, true);
                if (prevpt.UseLinearInterpolation)
                    pt.CutDir = prevpt.CutDir.Interpolate(nextpt.CutDir, t1);
                double f = prevpt.Feed;
                double f2 = prevpt.Feed2;
                // The feed ramps linearly from Feed to Feed2 by parameter, so each piece starts
                // and ends at the feed of its place on the original segment.
                prevpt2.Feed = f + (f2 - f) * prevt;
                prevpt2.Feed2 = f + (f2 - f) * t1;
                if (doFlatten || IsDecEqual(prevpt2.Position, pt.Position, mac))
                {
                    prevpt2.ArcPos = null;
                }
                else if (prevpt.ArcPos != null)
                {
                    // Arc pieces keep an arc point at their middle parameter; flattened pieces, or
                    // those whose ends print the same, lose it.
                    var nm = (prevt + t1) / 2;
                    Point3d pNm = geometry.Eval(nm);
                    prevpt2.ArcPos = pNm;
                }
                res.Add(prevpt2);
                prevpt2 = pt;
                prevt = t1;
            }
            return;
        }

        /// <summary>
        /// Returns a piece length that keeps each arc piece's sweep within the allowed angle lsa
        /// (radians). Tac paths count as tilted by at least 1°, and any tilt caps lsa at 90°.
        /// Without controller interpolation on a tilted, non-vertical head, lsa is replaced by a
        /// fixed table: below 10° tilt 15°, below 20° 10°, below 35° 5°, else 2.5°. Example: sweep
        /// 90°, length 157, tilt 25° gives lsa 5° and pieces of about 8.7.
        /// </summary>
        internal static bool DivideLengthLargestSegmentAngle(double segSweepAngle, double segLength, out double subDivLength, double abstilt, bool tacon, double lsa, bool macinterpolation, bool VerticalSingularity)
        {
            if (segSweepAngle < 1e-4)
            {
                subDivLength = 0;
                return false;
            }
            if (tacon)
            {
                abstilt = Math.Max(abstilt, 1 * Constants.DegreesToRadians);
            }
            if (abstilt > 1e-3)
                lsa = Math.Min(lsa, Math.PI / 2);

            if (!macinterpolation && !(abstilt < 1e-3 || VerticalSingularity))
            {
                if (abstilt < 10 * Constants.DegreesToRadians)
                {
                    lsa = 15 * Constants.DegreesToRadians;
                }
                else if (abstilt < 20 * Constants.DegreesToRadians)
                {
                    lsa = 10 * Constants.DegreesToRadians;
                }
                else if (abstilt < 35 * Constants.DegreesToRadians)
                {
                    lsa = 5 * Constants.DegreesToRadians;
                }
                else
                {
                    lsa = 2.5 * Constants.DegreesToRadians;
                }
            }


            if (segSweepAngle > lsa)
            {
                subDivLength = segLength * (lsa / segSweepAngle);
                return true;
            }
            else
            {
                subDivLength = 0;
                return false;
            }
        }

        /// <summary>
        /// Caps the piece length at maxlen when the segment is longer; the 1 returned with false is
        /// ignored by callers.
        /// </summary>
        private static bool DivideLengthLongSegments(double segmentLenth, double maxlen, out double subDivLength)
        {
            subDivLength = 1;
            if (segmentLenth <= maxlen)
                return false;

            subDivLength = maxlen;
            return true;
        }

        /// <summary>
        /// Largest angle to +Z of either point's cut direction, ignoring nulls; 0 when neither has
        /// one.
        /// </summary>
        static double CalcAbsoluteTilt3d5x(Point3DVec p1, Point3DVec p2)
        {
            double tilt = 0;
            if (p1 != null && p1.CutDir != null)
                tilt = p1.CutDir.Angle(Vector3d.ZAxis);
            if (p2 != null && p2.CutDir != null)
                tilt = Math.Max(p2.CutDir.Angle(Vector3d.ZAxis), tilt);
            return tilt;
        }

        /// <summary>
        /// Keeps the first and last points and drops each interior point whose segment from the
        /// last kept point is MeaninglessSegment; the kept point takes over the dropped point's
        /// ArcPos and Feed2. i2 tracks the last kept interior index; when points just before the
        /// end were dropped, the kept point takes the last point's Feed2. An empty list throws at
        /// pts[0], and a single point is returned twice.
        /// </summary>
        private static List<Point3DVec> RemoveShortSegments(List<Point3DVec> pts, double dist, bool is2d)
        {
            List<Point3DVec> res = new List<Point3DVec>();
            res.Add(pts[0]);
            int i2 = 0;
            for (int i = 1; i < pts.Count - 1; i++)
            {
                Point3DVec p1 = res[res.Count - 1];
                Point3DVec p2 = pts[i];

                if (MeaninglessSegment(p1, p2, dist, is2d))
                {
                    p1.ArcPos = p2.ArcPos;
                    p1.Feed2 = p2.Feed2;

                }
                else
                {
                    res.Add(p2);
                    i2 = i;
                }
            }
            if (i2 < pts.Count - 2)
            {
                int n = pts.Count - 1;
                Point3DVec p1 = res[res.Count - 1];
                Point3DVec pn = pts[n];
                p1.Feed2 = pn.Feed2;

            }
            res.Add(pts[pts.Count - 1]);
            return res;
        }

        /// <summary>
        /// Breaks segments whose feed changes by more than one speed step into up to 50
        /// interpolated pieces, then gives every point a constant feed equal to the lower of its
        /// Feed and Feed2. The tolerance is one unit of the last speed decimal (times 1.0001),
        /// divided by 25.4 in inch drawings. Example: feeds 1000 to 1600 with a step factor of 0.1
        /// give a limit of 160 and floor(600 / 160) = 3 pieces. An empty list throws at the final
        /// append.
        /// </summary>
        private static List<Point3DVec> SplitFLIN(List<Point3DVec> pts, Machine2 mac)
        {
            FormulaMaterial fm = new FormulaMaterial();
            double lsb = Math.Pow(0.1, mac.DecimalsSpeed) * 1.0001;
            if (!(CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric))
                lsb /= 25.4;
            List<Point3DVec> res = new List<Point3DVec>();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                double f1 = pts[i].Feed;
                double f2 = pts[i].Feed2;

                if (Calc.Equals(f1, f2, lsb))
                {
                    res.Add(pts[i]);
                    continue;
                }

                double minf = Math.Min(f1, f2);
                double maxf = Math.Max(f1, f2);
                double dist = maxf - minf;
                double speedlimit = maxf * fm.StepFactor(pts[i].CutDirOriginal.Length, pts[i].Q);
                int steps = (int)Math.Floor(dist / speedlimit);
                int maxsteps = 50;
                if (steps > maxsteps)
                    steps = maxsteps;
                if (steps > 1)
                {
                    List<Point3DVec> p3ds = pts[i].SplitInterpolated(pts[i + 1], steps);
                    res.AddRange(p3ds);
                }
                else
                {
                    res.Add(pts[i]);
                }
            }
            res.Add(pts[pts.Count - 1]);
            foreach (Point3DVec pt3 in res)
                pt3.Feed2 = pt3.Feed = Math.Min(pt3.Feed, pt3.Feed2);
            return res;
        }

        /// <summary>
        /// Greedily merges consecutive points into longer arcs. A run grows from start while FitArc
        /// accepts it; when it fails, the run is closed at i2 − 1: its first point's Feed2 becomes
        /// the end point's Feed, it gets the fitted arc's midpoint when that arc is curved, and the
        /// end point starts the next run. The same point objects from t are changed and reused.
        /// </summary>
        private static List<Point3DVec> FeedOptimize(List<Point3DVec> t, double feedchange, double maxtiltchange, double acc)
        {
            List<Point3DVec> p = new List<Point3DVec>();
            int start = 0;
            p.Add(t[0]);
            Arc3d prevArc = null;

            for (int i2 = 1; i2 < t.Count; i2++)
            {
                Arc3d a;
                if (FitArc(t, start, i2, feedchange, maxtiltchange * Constants.DegreesToRadians, acc, out a))
                {
                    prevArc = a;
                }
                else
                {
                    p[p.Count - 1].Feed2 = t[i2 - 1].Feed;
                    if (prevArc != null && !prevArc.Linear) p[p.Count - 1].ArcPos = prevArc.MidPoint;
                    p.Add(t[i2 - 1]);
                    start = i2 - 1;
                    prevArc = null;
                }

            }
            if (prevArc != null)
            {
                p[p.Count - 1].Feed2 = t[t.Count - 1].Feed;
                if (prevArc != null && !prevArc.Linear) p[p.Count - 1].ArcPos = prevArc.MidPoint;
            }

            p.Add(t[t.Count - 1]);
            return p;
        }

        /// <summary>
        /// Builds the arc from i1 to i2: the stored segment for neighbours, else the arc through
        /// the first, middle and last positions; null for one index.
        /// </summary>
        private Arc3d GetArc(List<Point3DVec> pts, int i1, int i2)
        {
            if (i1 == i2)
                return null;
            if (i1 == i2 - 1)
                return new Arc3d(pts[i1].Position, pts[i1].ArcPos, pts[i2].Position);
            int imax = (i1 + i2) >> 1;
            return new Arc3d(pts[i1].Position, pts[imax].Position, pts[i2].Position);
        }

        /// <summary>
        /// Accepts the run i1..i2 as one arc through its first, middle and last positions only if
        /// all points share the same Q, each original segment's midpoint lies within acc of the
        /// arc, each cut direction is within maxtiltchange of the direction interpolated between
        /// the run's end directions, and the highest feed is at most (1 + feedchange) times the
        /// lowest. Example: feedchange 0.1 and lowest 1000 allows up to 1100. Runs of one or two
        /// points always pass.
        /// </summary>
        private static bool FitArc(List<Point3DVec> pts, int i1, int i2, double feedchange, double maxtiltchange, double acc, out Arc3d a)
        {
            a = null;
            if (i1 == i2)
                return true;
            if (i1 == i2 - 1)
            {
                a = new Arc3d(pts[i1].Position, pts[i1].ArcPos, pts[i2].Position);
                return true;
            }
            int imax = (i1 + i2) >> 1;
            a = new Arc3d(pts[i1].Position, pts[imax].Position, pts[i2].Position);

            for (int i = i1 + 1; i <= i2; i++)
            {
                // A run may not cross a change of Q, which SplitFLIN also uses for its step
                // factor.
                if (pts[i].Q != pts[i - 1].Q)
                    return false;

                Arc3d ar = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                
                double d = a.Distance(ar.MidPoint);
                if (d > acc)
                    return false;
            }

            double minf = double.MaxValue;
            double maxf = 0;
            for (int i = i1; i <= i2; i++)
            {
                Point3d pt = pts[i].Position;

                double t = a.Param(a.ClosestPoint(pt));
                Vector3d d = a.InterpolateVectors(pts[i1].CutDir, pts[i2].CutDir, t, false, false);
                Vector3d v = pts[i].CutDir;

                double fang = d.Angle(v);
                if (fang > maxtiltchange)
                    return false;

                // Both bounds read each point's Feed; Feed2 does not enter the spread test.
                double f1 = Math.Min(pts[i].Feed, pts[i].Feed);
                double f2 = Math.Max(pts[i].Feed, pts[i].Feed);
                minf = Math.Min(minf, f1);
                maxf = Math.Max(maxf, f2);
            }

            if (minf * (1+ feedchange) < maxf)
                return false;

            return true;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            model1.Entities.ClearSelection();
            int si = listBox1.SelectedIndex;
            if (si < 0) return;
            if (Ents.Count <= 0) return;
            // Relies on PlotToolpath filling Ents and listBox1 in the same order and count.
            Ents[si].Selected = true;
            model1.Invalidate();
        }

        /// <summary>
        /// A segment counts as negligible when it is shorter than minlength and, outside 2D mode,
        /// the tips Position + CutDir of both points are also within minlength, so a short move
        /// with a large tool-axis swing is kept.
        /// </summary>
        private static bool MeaninglessSegment(Point3DVec prevpt, Point3DVec nextpt, double minlength, bool is2d)
        {
            Arc3d a = new Arc3d(prevpt.Position, prevpt.ArcPos, nextpt.Position);
            if (a.Length >= minlength)
                return false;

            if (is2d)
                return true;

            Point3d pt1 = prevpt.Position + prevpt.CutDir;
            Point3d pt2 = nextpt.Position + nextpt.CutDir;
            if (pt1.Distance(pt2) > minlength)
                return false;

            return true;
        }

        /// <summary>
        /// True if points are equal in X, Y and Z when written with the machine's movement decimals
        /// </summary>
        private static bool IsDecEqual(Point3d p1, Point3d p2, Machine2 mac)
        {
            // Each coordinate is converted from millimetres to the drawing's unit and written with
            // DecimalsMovement digits; the points count as equal only when all three texts match,
            // which is how the machine output would print them.
            bool mm = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            string s11 = Format.RealToString(UnitConverter.Convert(p1.x, UnitType.Millimeter, mm ? UnitType.Millimeter : UnitType.Inch), mac.DecimalsMovement, false);
            string s12 = Format.RealToString(UnitConverter.Convert(p1.y, UnitType.Millimeter, mm ? UnitType.Millimeter : UnitType.Inch), mac.DecimalsMovement, false);
            string s13 = Format.RealToString(UnitConverter.Convert(p1.z, UnitType.Millimeter, mm ? UnitType.Millimeter : UnitType.Inch), mac.DecimalsMovement, false);
            string s21 = Format.RealToString(UnitConverter.Convert(p2.x, UnitType.Millimeter, mm ? UnitType.Millimeter : UnitType.Inch), mac.DecimalsMovement, false);
            string s22 = Format.RealToString(UnitConverter.Convert(p2.y, UnitType.Millimeter, mm ? UnitType.Millimeter : UnitType.Inch), mac.DecimalsMovement, false);
            string s23 = Format.RealToString(UnitConverter.Convert(p2.z, UnitType.Millimeter, mm ? UnitType.Millimeter : UnitType.Inch), mac.DecimalsMovement, false);

            if (s11 != s21)
                return false;
            if (s12 != s22)
                return false;
            if (s13 != s23)
                return false;

            return true;
        }
    }
}
