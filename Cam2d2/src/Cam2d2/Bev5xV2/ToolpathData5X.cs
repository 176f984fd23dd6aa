/*
 * Turns stored 5-axis cut points, each a position with a cut direction, into tool positions and
 * engagement vectors, and defines the connection vectors and microjoints used with them.
 * SetPosEngagement and SetEngagement both build a line from a point's Position along its CutDir.
 * CalcEngagemanet then rewrites that line's end according to Engagement.Mode, and the result is
 * written back into the same Point3DVec. CalcToolPos places the tool behind the line start, using
 * the ToolPos settings, a plane or the stock. Extra standoff is read from a DoubleMap keyed by a
 * parameter on Subcurve; it shifts the tool back and adds split points where that standoff profile
 * bends. ConnectionVector and Microjoint5X are copyable, transformable records that sort by their
 * curve parameters, and ConnectionVector is also written to and read from a binary stream in a
 * fixed field order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using Point3DVec = Cam2d2.PrepCut3d.Point3DVec;
using DALVEREX.DORROTRA;
using static Cam2d2.PrepCut3d;

namespace Cam2d2.Bev5xV2
{
    public class ToolpathData5X
    {
        /// <summary>
        /// Groups of points. ToPoints flattens them in group order, so this must be non-null before
        /// ToPoints is called.
        /// </summary>
        [XmlMember]
        public List<List<Point3DVec>> lines;

        /// <summary>
        /// When non-null and CutType is not Square, ToolToBottom and TopToBottom engagement are
        /// measured to the closest point on this point list instead of to Engagement.Plane.
        /// </summary>
        public List<Point3D> vertices { get; set; }

        [XmlMember]
        public double overcut { get; set; }

        [XmlMember]
        public List<HeadAdjustPos> HeadPos;

        [XmlMember]
        public SettingsToolPos ToolPos { get; set; }

        public SettingsEngagement Engagement { get; set; }

        public CuttingType CutType { get; set; }

        public bool Marking { get; set; }

        [XmlMember]
        public bool Loops { get; set; }

        [XmlMember]
        public double LoopsTilt { get; set; }

        [XmlMember]
        public double LoopsAngle { get; set; }

        [XmlMember]
        public bool LoopsTiltByMachine { get; set; }

        [XmlMember]
        public bool LoopsMinimal { get; set; }

        [XmlMember]
        public int LoopsType { get; set; }

        [XmlMember]
        public double LoopsMinRadius { get; set; }

        /// <summary>
        /// Maps a Subcurve parameter to an extra standoff distance. Offsetting and splitting happen
        /// only when both this and Subcurve are non-empty.
        /// </summary>
        [XmlObjectMember]
        public DoubleMap ExtraStandoff;

        /// <summary>
        /// When positive and TubeAxis is set, the stock distance comes from a line–cylinder
        /// intersection and the stock triangles are ignored; stock must still be non-null to reach
        /// that branch.
        /// </summary>
        [XmlMember]
        public double TubeRadius { get; set; }

        [XmlMember]
        public Segment3D TubeAxis { get; set; }

        [XmlMember]
        public Poly3D Subcurve;

        /// <summary>
        /// Triangles that VecDistToStock casts rays against; when null, that method returns its cap
        /// (500 from both callers).
        /// </summary>
        [XmlMember]
        public List<Triangle3d> stock;

        /// <summary>
        /// Sets the loop defaults; LoopsType, LoopsMinRadius and the remaining flags keep their
        /// zero or false values.
        /// </summary>
        public ToolpathData5X()
        {
            LoopsTilt = 10.0;
            LoopsAngle = 20.0;
            LoopsTiltByMachine = true;
            LoopsMinimal = true;
        }

        /// <summary>
        /// Rebuilds the point lists, ExtraStandoff and Subcurve so the copy can be edited without
        /// touching tp; the settings objects and TubeAxis are copied by assignment. HeadPos and
        /// stock are not assigned, so the copy starts with them null.
        /// </summary>
        public ToolpathData5X(ToolpathData5X tp)
        {
            if (tp.lines != null) {
                lines = new List<List<Point3DVec>>();
                foreach (var l in tp.lines) {
                    var kl = new List<Point3DVec>();
                    foreach (var p in l) {
                        kl.Add(new Point3DVec(p));
                    }
                    lines.Add(kl);
                }
            }

            if (tp.vertices != null) {
                vertices = new List<Point3D>();
                foreach (var p in tp.vertices) {
                    vertices.Add((Point3D)p.Clone());
                }
            }

            ToolPos = tp.ToolPos;
            Engagement = tp.Engagement;
            CutType = tp.CutType;
            Marking = tp.Marking;

            Loops = tp.Loops;
            LoopsTilt = tp.LoopsTilt;
            LoopsAngle = tp.LoopsAngle;
            LoopsTiltByMachine = tp.LoopsTiltByMachine;
            LoopsMinimal = tp.LoopsMinimal;
            LoopsType = tp.LoopsType;
            LoopsMinRadius = tp.LoopsMinRadius;

            TubeRadius = tp.TubeRadius;
            TubeAxis = tp.TubeAxis;

            overcut = tp.overcut;

            if (tp.ExtraStandoff != null) {
                ExtraStandoff = new DoubleMap(tp.ExtraStandoff);
            }
            if (tp.Subcurve != null) {
                Subcurve = new Poly3D(tp.Subcurve);
            }
        }

        /// <summary>
        /// Replaces pt's Position with the tool position and its CutDir with the engagement vector.
        /// Extra standoff is looked up at the Subcurve parameter nearest the point. The second
        /// argument is Math.Max(0.5, radius * 10), so a radius of 0.2 gives 2.0 and the default
        /// radius of 0 gives 0.5.
        /// </summary>
        public void SetPosEngagement(Point3DVec pt, double radius = 0.0)
        {
            double esvalue = 0.0;
            if (Subcurve != null && ExtraStandoff != null && Subcurve.EdgeCount > 0 && ExtraStandoff.Count > 0) {
                var es = ExtraStandoff.Get(Subcurve.ClosestPointParamGrid(pt.Position, Math.Max(0.5, radius * 10.0)));
                esvalue += es;
            }

            Point3d e = pt.Position + pt.CutDir;
            Line l = new Line(pt.Position.x, pt.Position.y, pt.Position.z, e.x, e.y, e.z);
            // CalcEngagemanet moves l.EndPoint, so v below is the engagement vector, not the
            // original CutDir.
            CalcEngagemanet(l);
            Point3D tool, engpos;
            // CalcToolPos uses only the line start and direction, so rescaling the line above does
            // not change the tool point.
            CalcPositions(l, out tool, out engpos);
            var v = new Vector3D(l.StartPoint, l.EndPoint);
            if (!Calc.Equals(esvalue, 0.0)) {
                // offset engagement
                var ofv = (Vector3D)v.Clone();
                // Moves the tool back against the engagement direction by the standoff. For
                // example, with a standoff of 2 and a downward cut, the tool rises by 2 along the
                // line.
                ofv.Length = esvalue;
                tool -= ofv;
            }

            Point3d tpos = new Point3d(tool.X, tool.Y, tool.Z);
            pt.Position = tpos;
            pt.CutDir = new Vector3d(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// The tool point always comes from CalcToolPos. engpos equals the tool point for Marking
        /// and for the tool-based modes, and the line start for the top-based modes and any other
        /// mode.
        /// </summary>
        private void CalcPositions(Line l, out Point3D tool, out Point3D engpos)
        {
            var engv = new Vector3D(l.StartPoint, l.EndPoint);
            tool = CalcToolPos(l);
            if (Marking) {
                engpos = new Point3D(tool.X, tool.Y, tool.Z);
            } else
            if (Engagement.Mode == EngagementType.Constant) {
                engpos = new Point3D(tool.X, tool.Y, tool.Z);
            } else if (Engagement.Mode == EngagementType.ToolToBottom) {
                engpos = new Point3D(tool.X, tool.Y, tool.Z);
            } else if (Engagement.Mode == EngagementType.ToolToPlane) {
                engpos = new Point3D(tool.X, tool.Y, tool.Z);
            } else if (Engagement.Mode == EngagementType.ToolToStock) {
                engpos = new Point3D(tool.X, tool.Y, tool.Z);
            } else if (Engagement.Mode == EngagementType.TopToBottom) {
                engpos = new Point3D(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
            } else if (Engagement.Mode == EngagementType.TopToPlane) {
                engpos = new Point3D(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
            } else {
                engpos = new Point3D(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
            }
        }

        /// <summary>
        /// Keeps pt's position and direction and only rescales CutDir to the engagement length that
        /// CalcEngagemanet computes.
        /// </summary>
        public void SetEngagement(Point3DVec pt)
        {
            Point3d e = pt.Position + pt.CutDir;
            Line l = new Line(pt.Position.x, pt.Position.y, pt.Position.z, e.x, e.y, e.z);
            CalcEngagemanet(l);
            pt.CutDir.Length = l.Length();
        }

        /// <summary>
        /// Rewrites l.EndPoint in place as StartPoint plus an engagement vector whose direction is
        /// the line's own and whose length depends on Marking, Engagement.Mode and CutType. Any
        /// result below 0.1 becomes 1.0.
        /// </summary>
        public void CalcEngagemanet(Line l)
        {
            Point3D tool = CalcToolPos(l);
            // engagement length, from start point. Default value
            Vector3D vec = new Vector3D(l.StartPoint, l.EndPoint);
            // A 500-long ray from the line start, used as the search segment against vertices.
            Vector3D rayend = new Vector3D(l.StartPoint, l.EndPoint);
            rayend.Length = 500;
            if (Marking) {
                vec.Length = 1.0;
            } else if (Engagement.Mode == EngagementType.Constant) {
                // Constant mode never goes below 0.1; for example, an Engagement.Length of 0.05
                // gives 0.1.
                vec.Length = Math.Max(Engagement.Length, 0.1);
            } else if (Engagement.Mode == EngagementType.ToolToBottom) {
                // For a Square cut, the length is the distance from the tool point to the original
                // end of the line, which is the tip of the incoming CutDir. Bevel cuts then
                // override it by measuring from the line start.
                vec.Length = tool.DistanceTo(l.EndPoint);
                if (CutType != CuttingType.Square) {
                    //bevel tool, default engage
                    if (vertices != null) {
                        Segment3D s = new Segment3D(l.StartPoint, l.StartPoint + rayend);
                        var ip = BevAPI.ClosestPointOnCurve(vertices, s);
                        vec.Length = l.StartPoint.DistanceTo(ip);
                    } else {
                        vec.Length = BevAPI.VecDistToPlane(tool, vec, Engagement.Plane);
                    }
                }
            } else if (Engagement.Mode == EngagementType.ToolToPlane || (Engagement.Mode == EngagementType.ToolToStock && StockForm.StockMode == 0)) {
                // With StockForm.StockMode at 0, ToolToStock behaves like ToolToPlane.
                vec.Length = BevAPI.VecDistToPlane(tool, vec, Engagement.Plane);
            } else if (Engagement.Mode == EngagementType.ToolToStock) {
                // The stock crossing is measured from the tool point and capped at 500. A ray that
                // hits nothing gives 0, so the code falls back to the constant length; a null
                // stock gives 500 instead.
                vec.Length = VecDistToStock(tool, vec, 500.0);
                if (vec.Length <= 0.0) {
                    vec.Length = Math.Max(Engagement.Length, 0.1);
                }
            } else if (Engagement.Mode == EngagementType.TopToBottom) {
                // For a Square cut, TopToBottom leaves vec at the incoming line length.
                if (CutType != CuttingType.Square) {
                    //bevel tool, default engage
                    if (vertices != null) {
                        Segment3D s = new Segment3D(l.StartPoint, l.StartPoint + rayend);
                        var ip = BevAPI.ClosestPointOnCurve(vertices, s);
                        vec.Length = l.StartPoint.DistanceTo(ip);
                    } else {
                        vec.Length = BevAPI.VecDistToPlane(l.StartPoint, vec, Engagement.Plane);
                    }
                }
            } else if (Engagement.Mode == EngagementType.TopToPlane) {
                vec.Length = BevAPI.VecDistToPlane(l.StartPoint, vec, Engagement.Plane);
            }

            // Setting a vector length to zero loses its direction, so the fallback rebuilds the
            // vector from the line before giving it length 1.0.
            if (vec.Length < 0.1) {
                vec = new Vector3D(l.StartPoint, l.EndPoint);
                vec.Length = 1.0;
            }
            l.EndPoint = l.StartPoint + vec;
        }

        /// <summary>
        /// Returns the farthest crossing along the ray from pt_in, capped at maxval. The direction
        /// is normalized so the line runs one unit, which makes the intersection parameters equal
        /// to distances. For example, triangle hits at 12 and 30 give 30, the far side of the
        /// stock.
        /// </summary>
        private double VecDistToStock(Point3D pt_in, Vector3D v_in, double maxval)
        {
            if (stock == null) {
                return maxval;
            }

            var pt = new Point3d(pt_in.X, pt_in.Y, pt_in.Z);
            var v = new Vector3d(v_in.X, v_in.Y, v_in.Z);
            v.Normalize();

            Point3d e = pt + v;
            double pm;
            Line3d l = new Line3d(pt, e);
            double val = 0.0;
            if (TubeRadius > 0 && TubeAxis != null) {
                double a, b;
                // a and b are the parameters of the two cylinder crossings; the larger is kept. If
                // the line misses the cylinder, val stays 0.
                if (Intersect3d.LineCylinderParametric(l, new Point3d(TubeAxis.P0.X, TubeAxis.P0.Y, TubeAxis.P0.Z), new Point3d(TubeAxis.P1.X, TubeAxis.P1.Y, TubeAxis.P1.Z), TubeRadius, out a, out b)) {
                    val = Math.Max(a, b);
                }
            } else {
                foreach (var t in stock) {
                    if (DALVEREX.Genamo.Intersect3d.TriangleLineParametric(t, l, out pm)) {
                        if (pm > val) {
                            val = pm;
                        }
                    }
                }
            }

            // For the triangle branch the result lies in [0, maxval]; for example, a hit at 620
            // with maxval 500 returns 500.
            return Math.Min(val, maxval);
        }

        /// <summary>
        /// Places the tool behind the line start, along the reversed line direction, at a distance
        /// chosen by ToolPos.Position.
        /// </summary>
        private Point3D CalcToolPos(Line l)
        {
            var v = new Vector3D(l.StartPoint, l.EndPoint);
            // Fixed mode: a start of (0,0,10) with a downward line and a FollowOffset of 5 gives
            // (0,0,15).
            if (ToolPos.Position == ToolPosType.Fixed) {
                v.Length = ToolPos.FollowOffset;
                return l.StartPoint - v;
            } else if (ToolPos.Position == ToolPosType.Plane || (ToolPos.Position == ToolPosType.Stock && StockForm.StockMode == 0)) {
                // The offset plane is translated along its own normal by PlaneOffset. The tool
                // then sits where the reversed direction from the start meets that plane, at the
                // distance BevAPI.VecDistToPlane returns.
                Plane p = ToolPos.OffsetPlane;
                var po = (Vector3D)p.AxisZ.Clone();
                po.Length = ToolPos.PlaneOffset;
                p.Translate(po);
                var nvec = (Vector3D)v.Clone();
                nvec.Negate();
                nvec.Length = BevAPI.VecDistToPlane(l.StartPoint, nvec, p);
                return l.StartPoint + nvec;
            } else if (ToolPos.Position == ToolPosType.Stock) {
                var nvec = (Vector3D)v.Clone();
                nvec.Negate();
                // The tool sits at the far stock crossing along the reversed direction, plus
                // PlaneOffset, with the crossing capped at 500.
                nvec.Length = VecDistToStock(l.StartPoint, nvec, 500.0) + ToolPos.PlaneOffset;
                return l.StartPoint + nvec;
            } else {
                // Any other position type uses the XY plane raised by FixedOffset along Z.
                Plane p = Plane.XY;
                var po = (Vector3D)p.AxisZ.Clone();
                po.Length = ToolPos.FixedOffset;
                p.Translate(po);
                var nvec = (Vector3D)v.Clone();
                nvec.Negate();
                nvec.Length = BevAPI.VecDistToPlane(l.StartPoint, nvec, p);
                return l.StartPoint + nvec;
            }
        }

        /// <summary>
        /// Returns copies, one per point across all groups in order, each with CutDir resized to
        /// its engagement length; the stored lines are left unchanged.
        /// </summary>
        public List<Point3DVec> ToPoints()
        {
            List<Point3DVec> plist = new List<Point3DVec>();
            foreach (var l in this.lines) {
                foreach (var p in l) {
                    var np = new Point3DVec(p);
                    SetEngagement(np);
                    plist.Add(np);
                }
            }

            return plist;
        }

        /// <summary>
        /// Adds interpolated points inside each segment wherever the extra standoff profile bends,
        /// and returns the input unchanged when there is no usable standoff data or fewer than two
        /// points. Each input point is added to the result as the same object, so setting Feed2 and
        /// ArcPos on result entries also changes the entries of sr.
        /// </summary>
        internal List<Point3DVec> SplitAtExtraStandoffPositions(List<Point3DVec> sr)
        {
            if (Subcurve == null ||
                ExtraStandoff == null ||
                Subcurve.EdgeCount <= 0 ||
                ExtraStandoff.Count <= 0 ||
                sr.Count < 2) {
                return sr;
            }

            List<Point3DVec> ret = new List<Point3DVec>();
            for (int i = 1; i < sr.Count; i++) {
                var s = sr[i - 1];
                var e = sr[i];
                // The segment is treated as an arc through the start, the start's ArcPos and the
                // end, and CalcSplitParams returns fractions of its length.
                var a = new Arc3d(s.Position, s.ArcPos, e.Position);
                var spar = CalcSplitParams(a);
                if (ret.Count > 0) {
                    // Before the segment start is added, the previous last entry takes that
                    // start's Feed as its Feed2.
                    ret[ret.Count - 1].Feed2 = sr[i - 1].Feed;
                }
                ret.Add(sr[i - 1]);
                double pold = 0.0;
                for (int k = 0; k < spar.Count; k++) {
                    var p = spar[k];
                    var pt = sr[i - 1].Interpolate(sr[i], p);
                    if (sr[i - 1].ArcPos != null) {
                        // For arc segments, each sub-piece's ArcPos is reset to the arc point
                        // midway between its two split fractions. For example, splits at 0.25 and
                        // 0.75 give ArcPos at 0.125 and then 0.5.
                        ret[ret.Count - 1].ArcPos = a.Eval((pold + p) * 0.5);
                    }
                    ret[ret.Count - 1].Feed2 = pt.Feed;
                    ret.Add(pt);
                    pold = p;
                }
            }
            // The loop adds only segment starts and inner points, so the final input point is
            // appended here.
            ret.Add(sr[sr.Count - 1]);

            return ret;
        }

        /// <summary>
        /// Builds a 2D profile with x as the distance along the arc and y as the standoff. It uses
        /// the map values at both ends, plus the map keys between p0 and p1 mapped linearly onto
        /// [0, len]. After Clean and LineFit(0.01), the inner nodes are returned as fractions of
        /// len. For example, with len 10, p0 2, p1 4 and a key at 3, the key maps to x 5, which
        /// returns 0.5 if the fit keeps it.
        /// </summary>
        private List<double> CalcSplitParams(Arc3d a)
        {
            var len = a.Length;
            var p0 = Subcurve.ClosestPointParam(a.StartPoint);
            var p1 = Subcurve.ClosestPointParam(a.EndPoint);
            var prof = new Poly2d();
            prof.Add(0.0, ExtraStandoff.Get(p0));
            foreach (var kv in ExtraStandoff.GetBetween(p0, p1)) {
                var sp = Calc.Map(kv.Key, p0, p1, 0.0, 1.0);
                prof.Add(sp * len, kv.Value);
            }
            prof.Add(len, ExtraStandoff.Get(p1));
            prof.Clean();
            prof = prof.LineFit(0.01);
            var ret = new List<double>();
            for (int i = 1; i < prof.NodeCount - 1; i++) {
                ret.Add(prof[i].x / len);
            }

            return ret;
        }

        /// <summary>
        /// Maps the keys onto [0,1] using the first and last key, then keeps the first entry, later
        /// entries at least 2/len beyond the last kept one (0.1 for a length of 20), and the last
        /// entry. The loop runs only up to index Count-3, and pars must be non-empty.
        /// </summary>
        private List<double> ReduceAndRemapPars(Arc3d arc, List<KeyValuePair<double, double>> pars)
        {
            var pp = new List<double>();
            foreach (var kv in pars) {
                pp.Add(Calc.Map(kv.Key, pars[0].Key, pars[pars.Count - 1].Key, 0.0, 1.0));
            }
            var pu = new List<double>();
            var len = arc.Length;
            var a = 1.0 / (len / 2.0);
            pu.Add(pp[0]);
            for (int i = 1; i < pp.Count - 2; i++) {
                if (pp[i] - pu[pu.Count - 1] >= a) {
                    pu.Add(pp[i]);
                }
            }
            pu.Add(pp[pp.Count - 1]);
            return pu;
        }
    }

    /// <summary>
    /// Links a top-curve parameter either to a bottom-curve parameter (Ruled, with the direction
    /// running top to bottom) or to a free direction Dir at a single parameter.
    /// </summary>
    public class ConnectionVector : IComparable
    {
        [XmlMember]
        public bool Ruled;
        [XmlMember]
        public double TopParam;
        [XmlMember]
        public double BotParam;
        [XmlMember]
        public Point3D TopPos;
        [XmlMember]
        public Point3D BotPos;
        [XmlMember]
        public Vector3D Dir;

        [XmlMember]
        public double Standoff;

        /// <summary>
        /// Rebuilds the points and the direction, so the copy shares no geometry objects with c.
        /// </summary>
        public ConnectionVector(ConnectionVector c)
        {
            this.Ruled = c.Ruled;
            this.TopParam = c.TopParam;
            this.BotParam = c.BotParam;
            this.TopPos = new Point3D(c.TopPos.X, c.TopPos.Y, c.TopPos.Z);
            this.BotPos = new Point3D(c.BotPos.X, c.BotPos.Y, c.BotPos.Z);
            this.Dir = new Vector3D(c.Dir.X, c.Dir.Y, c.Dir.Z);
            this.Standoff = c.Standoff;
        }

        /// <summary>
        /// Ruled form: Dir is derived from TopPos to BotPos, and Standoff starts at 0.
        /// </summary>
        public ConnectionVector(double topPar, double botPar, Point3D topPos, Point3D botPos)
        {
            this.Ruled = true;
            this.TopParam = topPar;
            this.BotParam = botPar;
            this.TopPos = new Point3D(topPos.X, topPos.Y, topPos.Z);
            this.BotPos = new Point3D(botPos.X, botPos.Y, botPos.Z);
            this.Dir = new Vector3D(TopPos, BotPos);
            this.Standoff = 0.0;
        }

        /// <summary>
        /// Unruled form: the bottom position and parameter equal the top ones, and the direction is
        /// cloned from v.
        /// </summary>
        public ConnectionVector(double par, Point3D topPos, Vector3D v, double tilt = 0)
        {
            Ruled = false;
            TopPos = new Point3D(topPos.X, topPos.Y, topPos.Z);
            BotPos = new Point3D(topPos.X, topPos.Y, topPos.Z);
            TopParam = par;
            BotParam = par;
            Dir = (Vector3D)v.Clone();
            Standoff = 0.0;
        }

        /// <summary>
        /// Transforms both points and the direction in place.
        /// </summary>
        public void Transform(Transformation t)
        {
            TopPos.TransformBy(t);
            BotPos.TransformBy(t);
            Dir.TransformBy(t);
        }

        /// <summary>
        /// Orders by TopParam, then by BotParam; BevAPI.Equals decides when two parameters count as
        /// equal. obj must be a ConnectionVector.
        /// </summary>
        public int CompareTo(object obj)
        {
            var c = obj as ConnectionVector;
            if (BevAPI.Equals(TopParam, c.TopParam)) {
                if (BevAPI.Equals(BotParam, c.BotParam)) {
                    return 0;
                } else {
                    return BotParam.CompareTo(c.BotParam);
                }
            } else {
                return TopParam.CompareTo(c.TopParam);
            }
        }

        /// <summary>
        /// Returns the angle in radians between +Z and the reversed tool direction, so a
        /// straight-down direction gives 0. ToString converts the same value to degrees.
        /// </summary>
        [Browsable(false)]
        public double ToolTilt
        {
            get {
                var v = new Vector3D(Dir.X, Dir.Y, Dir.Z);
                if (Ruled) {
                    v = new Vector3D(TopPos, BotPos);
                }
                v.Normalize();
                v.Negate();
                var ang = Vector3D.AngleBetween(Vector3D.AxisZ, v);
                return ang;
            }
        }

        /// <summary>
        /// Produces TopParam;BotParam;tilt in degrees;Standoff as a formatted distance for the
        /// current drawing, with the parameters at 3 decimals and the tilt at 2.
        /// </summary>
        public override string ToString()
        {
            string line;
            string parS = BevAPI.RealToString(TopParam, 3);
            string parE = BevAPI.RealToString(BotParam, 3);
            string xyz = BevAPI.RealToString(Dir.X, 2) + ";" + BevAPI.RealToString(Dir.Y, 2) + ";" + BevAPI.RealToString(Dir.Z, 2);
            var v = new Vector3D(Dir.X, Dir.Y, Dir.Z);
            if (Ruled) {
                v = new Vector3D(TopPos, BotPos);
            }
            v.Normalize();
            v.Negate();
            string tilt = BevAPI.RealToString(Vector3D.AngleBetween(Vector3D.AxisZ, v) * BevAPI.RadToDeg, 2);
            string dom = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, Standoff, true);
            line = parS + ";" + parE + ";" + tilt + ";" + dom;
            return line;
        }

        /// <summary>
        /// The field order here must match Load exactly: Ruled, TopParam, BotParam, TopPos, BotPos,
        /// Dir, Standoff.
        /// </summary>
        internal void Save(System.IO.BinaryWriter bw)
        {
            bw.Write(this.Ruled);
            bw.Write(this.TopParam);
            bw.Write(this.BotParam);
            SaveLoad.SavePoint3D(this.TopPos, bw);
            SaveLoad.SavePoint3D(this.BotPos, bw);
            SaveLoad.SaveVector3D(this.Dir, bw);
            bw.Write(this.Standoff);
        }

        internal static ConnectionVector Load(System.IO.BinaryReader br, int version)
        {
            bool ruled = br.ReadBoolean();
            double tp = br.ReadDouble();
            double bp = br.ReadDouble();
            var tpos = SaveLoad.LoadPoint3D(br);
            var bpos = SaveLoad.LoadPoint3D(br);
            var dir = SaveLoad.LoadVector3D(br);
            // The ruled constructor forces Ruled to true and derives Dir, so both are overwritten
            // with the stored values afterwards.
            var cv = new ConnectionVector(tp, bp, tpos, bpos);
            cv.Ruled = ruled;
            cv.Dir = dir;
            // Standoff is read only when version is above 3038; otherwise it stays at 0 from the
            // constructor.
            if (version > 3038) {
                cv.Standoff = br.ReadDouble();
            }
            return cv;
        }

        /// <summary>
        /// Rotates Dir in place by v about the top curve's tangent at TopParam. Rotation takes
        /// radians here, as CalcTiltVector shows by converting degrees first.
        /// </summary>
        internal void Tilt(double v, CompCurve top)
        {
            Transformation t = new Transformation();
            var tang = top.Tangent(this.TopParam);
            t.Rotation(v, tang);
            this.Dir.TransformBy(t);
        }

        /// <summary>
        /// Builds a new vector tilted tilt degrees away from straight down, keeping Dir's length.
        /// The rotation axis is Dir crossed with down; when Dir is vertical, the curve tangent is
        /// used instead. Only Dir's horizontal heading matters, and a tilt of 0 gives (0,0,-|Dir|).
        /// </summary>
        internal Vector3D CalcTiltVector(double tilt, ToolPathBlock blk)
        {
            var ang = tilt * BevAPI.DegToRad;
            var rotax = blk.TopCurve.Tangent(this.TopParam);
            var ud = new Vector3D(0, 0, -1.0);
            var ma = (Vector3D)Dir.Clone();
            ma.Normalize();
            if (!Vector3D.AreParallel(ud, ma)) {
                rotax = Vector3D.Cross(ma, ud);
            }
            rotax.Normalize();
            var p = new Vector3D(0, 0, 1);
            Transformation t = new Transformation();
            t.Rotation(-ang, rotax);
            p.TransformBy(t);
            p.Negate();
            p.Length = Dir.Length;
            return p;
        }

        internal void SetTilt(double tilt, ToolPathBlock blk)
        {
            this.Dir = CalcTiltVector(tilt, blk);
            
        }

        /// <summary>
        /// Rotates Dir, or dv when it is given, by -ang degrees about the part of the curve tangent
        /// perpendicular to that vector, since (v×t)×v removes v's component from t. Dir itself is
        /// not changed.
        /// </summary>
        internal Vector3D CalcSideRotate(double ang, ToolPathBlock blk, Vector3D dv = null)
        {
            var rotax = blk.TopCurve.Tangent(this.TopParam);
            var v = (Vector3D)Dir.Clone();
            if (dv!=null) {
                v = (Vector3D)dv.Clone();
            }
            var r = Vector3D.Cross(Vector3D.Cross(v, rotax), v);
            var pl = new Plane(this.TopPos, r);
            Transformation t = new Transformation();
            t.Rotation(-ang * BevAPI.DegToRad, pl.AxisZ);
            v.TransformBy(t);
            return v;
        }

        /// <summary>
        /// Rotates Dir, or dv when it is given, by ang degrees about v crossed with the curve
        /// tangent, tipping the vector along the curve. It returns a new vector and leaves Dir
        /// unchanged.
        /// </summary>
        internal Vector3D CalcForwardRotate(double ang, ToolPathBlock blk, Vector3D dv = null)
        {
            var rotax = blk.TopCurve.Tangent(this.TopParam);
            var v = (Vector3D)Dir.Clone();
            if (dv != null) {
                v = (Vector3D)dv.Clone();
            }
            var r = Vector3D.Cross(v, rotax);
            var pl = new Plane(this.TopPos, r);
            Transformation t = new Transformation();
            t.Rotation(ang * BevAPI.DegToRad, pl.AxisZ);
            v.TransformBy(t);
            return v;
        }

        /// <summary>
        /// Parameters within 1e-9 count as equal. BotParam is compared only when the argument l is
        /// ruled, so the result can differ when the two objects swap roles.
        /// </summary>
        internal bool IsSame(ConnectionVector l)
        {
            var c = this;
            double dda = Math.Abs(c.TopParam - l.TopParam);
            if (l.Ruled) {
                double ddb = Math.Abs(c.BotParam - l.BotParam);
                if (dda > 1e-9 || ddb > 1e-9) {
                    return false;
                }
            } else {
                if (dda > 1e-9) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns text starting with "[", holding Dir's X, Y, Z and length, each formatted with
        /// the invariant culture.
        /// </summary>
        internal string DirInfo()
        {
            return "[" + Dir.X.ToString(ad.ajm.jqa(), System.Globalization.CultureInfo.InvariantCulture) + ad.ajm.jqb() + Dir.Y.ToString(ad.ajm.jqa(), System.Globalization.CultureInfo.InvariantCulture) + ad.ajm.jqc() + Dir.Z.ToString(ad.ajm.jqa(), System.Globalization.CultureInfo.InvariantCulture) + ad.ajm.ffr() + Dir.Length.ToString(ad.ajm.jqa(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A microjoint placed at curve parameter par, with width, lead lengths and piercing settings;
    /// instances sort by par, which defaults to -1.
    /// </summary>
    public class Microjoint5X : IComparable
    {
        [XmlMember]
        public Point3D pos;

        [XmlMember]
        public double par = -1;

        [XmlMember]
        public double width = 3;
        [XmlMember]
        public bool SpeedUp;

        [XmlMember]
        public double lin = 3;

        [XmlMember]
        public double lout = 3;

        [XmlMember]
        public PiercingType piercing = PiercingType.Stationary;

        [XmlMember]
        public bool TiltedPiercing = true;

        [XmlMember]
        public double SpeedUpFeed = 4000.0;

        /// <summary>
        /// An optional path; it is deep-cloned by the copy constructor and transformed together
        /// with pos.
        /// </summary>
        public LinearPath lp = null;

        /// <summary>
        /// SpeedUpFeed keeps its 4000 default, and lp starts null.
        /// </summary>
        public Microjoint5X(Point3D pos, double par, double w, double lin, double lout, PiercingType pt, bool tilted, bool speedup)
        {
            this.pos = new Point3D(pos.X, pos.Y, pos.Z);
            this.par = par;
            this.width = w;
            this.lin = lin;
            this.lout = lout;
            this.piercing = pt;
            TiltedPiercing = tilted;
            SpeedUp = speedup;
        }

        public Microjoint5X(Microjoint5X mj)
        {
            this.pos = new Point3D(mj.pos.X, mj.pos.Y, mj.pos.Z);
            this.par = mj.par;
            this.width = mj.width;
            this.lin = mj.lin;
            this.lout = mj.lout;
            this.piercing = mj.piercing;
            this.TiltedPiercing = mj.TiltedPiercing;
            this.SpeedUp = mj.SpeedUp;
            this.SpeedUpFeed = mj.SpeedUpFeed;
            if (mj.lp != null) {
                lp = (LinearPath)mj.lp.Clone();
            }
        }

        /// <summary>
        /// Orders by par only; obj must be a Microjoint5X.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.par.CompareTo((obj as Microjoint5X).par);
        }

        /// <summary>
        /// Transforms pos and any path in place.
        /// </summary>
        internal void Transform(Transformation t)
        {
            pos.TransformBy(t);
            if (lp != null) {
                lp.TransformBy(t);
            }
        }
    }
}
