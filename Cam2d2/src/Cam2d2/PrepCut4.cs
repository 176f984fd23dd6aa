/*
 * Holds one multi-axis cutting operation and turns it into previews, machine commands and saved
 * data. Calculate is the hub. It offsets Data5X by the tool radius, splits it at non-speed-up
 * micro joints, arc-fits each piece, applies engagement and feed planning, attaches the lead-in
 * and lead-out arcs, and rewrites the Leadin and Leadout positions from the result. ToRegion,
 * ViewRegion, GetCollision and GetTablePoly call Calculate with fixed speed and flatten the paths
 * into 2D shapes. WriteLispData calls Calculate, builds one PrepCut4Lead per path with
 * CalculateLeads, moves both by the placement matrix and writes each path through the private
 * WriteLispData, which reshapes the points and then writes the rapid, cut-on, cutting, lead-out
 * and exit commands. WriteToXml and ReadFromXml store every setting, and point lists are packed as
 * compressed binary in base64.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DALVEREX.Genamo;
using System.Windows.Forms;
using System.IO;
using static Cam2d2.PrepCut3d;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System.Xml;
using Cam2d2.Bev5xV2;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using Plane = devDept.Geometry.Plane;
using Segment3D = devDept.Geometry.Segment3D;
using Format = DALVEREX.DORROTRA.Format;

namespace Cam2d2
{
    /// <summary>
    /// The fields hold the user's settings, while the cut paths are rebuilt by Calculate on every
    /// preview or output call instead of being kept in a field, so a changed field takes effect on
    /// the next call.
    /// </summary>
    public class PrepCut4 : PrepBase
    {
        /// <summary>
        /// Source toolpath. When it is null or has no lines, HasCutting is false and both Calculate
        /// and CalculateLABFORM return null.
        /// </summary>
        public ToolpathData5X Data5X;
        /// <summary>
        /// Lead-in point with its cut vector. Calculate overwrites its position with the first path
        /// point plus LeadinVec. CutStart, TubePos, CalculateLeads and WriteToXml all read it, so
        /// it must be set before any of them is used.
        /// </summary>
        public Point3DVec Leadin;
        public Point3DVec Leadout;
        /// <summary>
        /// Optional lead-in arc. Calculate translates a copy so that its end sits on the first cut
        /// point and inserts the arc start as a new first point. The stored arc itself is not
        /// moved.
        /// </summary>
        public Arc3d LeadinArc;
        public Arc3d LeadoutArc;
        /// <summary>
        /// Tilted piercing for the first path. It becomes the first lead's setting, sets cut-on
        /// flag 0x01 when tilt is not suppressed, widens the lead-in shape in GetCollision and
        /// decides whether pre-piercing gets the full tool direction.
        /// </summary>
        public bool TiltedPiercing;
        /// <summary>
        /// Optional approach polyline. PrepStart reports its start, and CalculateLeads hands a copy
        /// to the first path only. GetNextRapid of an earlier operation reads its start as the
        /// target of that operation's exit.
        /// </summary>
        public Poly3d Rapid;


        // Extra
        public Vector3d FixedVector;
        /// <summary>
        /// Offset from the first computed path point to the lead-in position. Calculate adds it on
        /// every run, so the lead-in keeps the same place relative to the path when the path moves.
        /// </summary>
        public Vector3d LeadinVec = new Vector3d(0, 0, 0);
        public Vector3d LeadoutVec = new Vector3d(0, 0, 0);
        /// <summary>
        /// Plane vector of the lead-in, +Z by default. It is copied into the first lead, and
        /// pre-piercing receives it negated.
        /// </summary>
        public Vector3d Leadinplane = new Vector3d(0, 0, 1);
        public Vector3d Leadoutplane = new Vector3d(0, 0, 1);
        /// <summary>
        /// Piercing type of the first path. Later micro-joint paths use the piercing stored on the
        /// joint in front of them instead.
        /// </summary>
        public PiercingType piercing = PiercingType.Direct;
        /// <summary>
        /// Rapid height. The first path gets a one-point rapid at this z unless the value equals
        /// the machine's ZMaxMovement5x, and tube output adds it to the tube axis start z. New
        /// operations start at -1, but ReadFromXml uses 0 when the value is missing.
        /// </summary>
        public double RapidPos = -1;
        /// <summary>
        /// Exit height after this operation when no cut operation follows. GetNextRapid treats any
        /// value of 0 or more as a next rapid, and -1 as none.
        /// </summary>
        public double EndRapidPos = -1;

        /// <summary>
        /// Side of the tool offset. Off sets the tool radius to 0 in Calculate. ToolOnLeft gives a
        /// positive offset and flips the lead tangent in CalcLead. Any other value uses the
        /// negative radius.
        /// </summary>
        public Compensation Compensation {get;set;}

        /// <summary>
        /// XY projection of the lead-in position. It reflects the last Calculate run, because
        /// Calculate moves the lead-in.
        /// </summary>
        public override Point2d CutStart
        {
            get { return new Point2d(Leadin.Position.x, Leadin.Position.y); }
        }

        public Point3d TubePos
        {
            get { return new Point3d(Leadin.Position); }
        }

        /// <summary>
        /// Where the preparation starts in XY: the first rapid node when a rapid exists, otherwise
        /// the cut start.
        /// </summary>
        public override Point2d PrepStart
        {
            get
            {
                if (Rapid != null)
                    return new Point2d(Rapid.Start.x, Rapid.Start.y);
                return CutStart;
            }
        }

        public override Point2d CutEnd
        {
            get { return new Point2d(Leadout.Position.x, Leadout.Position.y); }
        }

        public Quality quality = Quality.Medium;
        /// <summary>
        /// Flattening and arc-fit tolerance. Any value above 0 replaces the machine's
        /// VectorizingAcc, and 0 or less keeps the machine value. Calculate and GetCollision cap it
        /// at 0.01, while ToRegion and ViewRegion use it uncapped.
        /// </summary>
        public double FlattenAcc = 0.01;
        /// <summary>
        /// Feed range of the last written path. CalcMinMaxLength sets it from both Feed and Feed2
        /// of every point.
        /// </summary>
        public double MaxFeed;
        public double MinFeed; 
        /// <summary>
        /// Z range of the last written path. The start values are inverted so the first point
        /// replaces both, and a written measure point sets both to its own z.
        /// </summary>
        public double MaxZ = double.MinValue;
        public double MinZ = double.MaxValue;
        /// <summary>
        /// Engagement range. Calculate resets it at the start of each sub-path, so after a run it
        /// describes only the last sub-path.
        /// </summary>
        public double MaxEngagement;
        public double MinEngagement;
        /// <summary>
        /// Marking mode. It forces the marking speed in ApplyFixedSpeed, turns off TAC, VOC and
        /// LAG, selects the marking cut-on and exit commands and adds flag 4 to cutting moves.
        /// </summary>
        public bool Marking;
        /// <summary>
        /// Position written for a stop operation. It is moved by the placement matrix before
        /// output.
        /// </summary>
        public Point3d StopPos = new Point3d(0, 0, 0);
        /// <summary>
        /// When set, output writes only the approach move and the measure command and then returns
        /// without cutting.
        /// </summary>
        public Point3DVec MeasurePoint = null;
        public string MeasureAttribute = MapMessages.Message50;
        /// <summary>
        /// Probe point written before the cut. It also blocks the one-point first-path rapid, and
        /// in the newer output format its command text replaces the direct move to the cut-on.
        /// </summary>
        public Point3DVec DataPoint = null;
        public bool DataPointProbeDir = true;
        /// <summary>
        /// Micro joints along the path. Joints without SpeedUp cut the path into separate pieces
        /// with their own leads. Joints with SpeedUp keep the path in one piece and raise the feed
        /// over their width.
        /// </summary>
        public List<Microjoint5X> MicroJoints = new List<Microjoint5X>();
        /// <summary>
        /// Extra kerf width. Half of it is added to the tool radius before offsetting.
        /// </summary>
        public double DeltaKerf;
        /// <summary>
        /// Tool diameter for the offset. The default below 0 means the radius comes from the caller
        /// of Calculate.
        /// </summary>
        public double ToolDiameter = -1;
        public bool ToggleStart;
        /// <summary>
        /// Axis of a tube. When it is set, collision and table shapes are empty, points are rotated
        /// around it on output, exit heights are measured from its start z and the offset runs in
        /// tube mode.
        /// </summary>
        public Line3d TubeAxis;
        /// <summary>
        /// Six-axis options, read from file only together with a tube axis. Without SixAxis every
        /// point is turned by SixAxisRot. With it each point gets its own rotation.
        /// </summary>
        public bool SixAxis;
        public bool SixAxisMinimizeTilt;
        public bool SixAxisToCenter;
        public double SixAxisRot;

        /// <summary>
        /// When true, every cut vector and both lead vectors are made vertical before output, and
        /// the tilt bits of the cut-on flags are left off.
        /// </summary>
        public bool SupressTilt;
        /// <summary>
        /// Per-operation switches for TAC, VOC and LAG. Each one can only turn off the matching
        /// flag from the process settings, never turn it on.
        /// </summary>
        public bool TACOn;
        public bool VOCOn;
        public bool LAGOn;
        /// <summary>
        /// Disables speed ramping. IsFixedSpeed then returns true, and the cut-on flags get 0x80.
        /// </summary>
        public bool NoSpeedRamping;
        /// <summary>
        /// Result of the option check, shared by every instance once IsFixedSpeed has run for the
        /// first time.
        /// </summary>
        private static bool? CHECKAWJ;

        public PrepCut4() : base() { }
        public PrepCut4(PartDef part) : base(part, CuttingSource.None, -1) { }

        /// <summary>
        /// Copy constructor. Reference members are rebuilt through their own copy constructors when
        /// they are present, and null members stay null.
        /// </summary>
        public PrepCut4(PrepCut4 p) : base(p)
        {
            if (p.Data5X != null)
                this.Data5X = new ToolpathData5X(p.Data5X);
            if (p.Leadin != null)
                this.Leadin = new Point3DVec(p.Leadin);
            this.LeadinVec = new Vector3d(p.LeadinVec);
            this.LeadoutVec = new Vector3d(p.LeadoutVec);
            if (p.Leadout != null)
                this.Leadout = new Point3DVec(p.Leadout);
            if (p.Rapid != null)
                this.Rapid = new Poly3d(p.Rapid);
            this.RapidPos = p.RapidPos;
            this.EndRapidPos = p.EndRapidPos;
            this.Leadinplane = new Vector3d(p.Leadinplane);
            this.Leadoutplane = new Vector3d(p.Leadoutplane);
            if (p.LeadinArc != null)
                this.LeadinArc = new Arc3d(p.LeadinArc);
            if (p.LeadoutArc != null)
                this.LeadoutArc = new Arc3d(p.LeadoutArc);
            this.quality = p.quality;
            this.piercing = p.piercing;
            if (p.FixedVector != null)
                this.FixedVector = new Vector3d(p.FixedVector);
            this.TiltedPiercing = p.TiltedPiercing;
            this.SupressTilt = p.SupressTilt;
            this.FlattenAcc = p.FlattenAcc;
            this.MaxFeed = p.MaxFeed;
            this.MinFeed = p.MinFeed;
            this.MaxZ = p.MaxZ;
            this.MinZ = p.MinZ;
            this.TACOn = p.TACOn;
            this.VOCOn = p.VOCOn;
            this.LAGOn = p.LAGOn;
            this.NoSpeedRamping = p.NoSpeedRamping;
            this.Marking = p.Marking;
            this.ToolDiameter = p.ToolDiameter;
            this.DeltaKerf = p.DeltaKerf;
            this.ToggleStart = p.ToggleStart;
            this.Compensation = p.Compensation;
            if (p.MeasurePoint != null)
                this.MeasurePoint = new Point3DVec(p.MeasurePoint);
            this.MeasureAttribute = p.MeasureAttribute;
            if (p.DataPoint != null)
                this.DataPoint = new Point3DVec(p.DataPoint);
            this.DataPointProbeDir = p.DataPointProbeDir;
            if (p.TubeAxis != null)
                this.TubeAxis = new Line3d(p.TubeAxis);
            this.SixAxis = p.SixAxis;
            this.SixAxisMinimizeTilt = p.SixAxisMinimizeTilt;
            this.SixAxisToCenter = p.SixAxisToCenter;
            this.SixAxisRot = p.SixAxisRot;
            // The joints are rebuilt into this instance's own list, so adding or removing joints
            // later does not affect the source operation.
            foreach (var j in p.MicroJoints)
                this.MicroJoints.Add(new Microjoint5X(j));
        }

        public override string TypeString
        {
            get { return MapMessages.Message4008; }
        }

        /// <summary>
        /// Builds the 2D area swept under the cut for placement checks. The path is computed at
        /// half the machine tool diameter with fixed speed, moved by matrix and flattened. Each
        /// segment then becomes two triangles between its cut points and their projections along
        /// the reversed cut vectors. Lead-in and lead-out shapes are added, and everything is
        /// united.
        /// </summary>
        internal Region2d GetCollision(Matrix3d matrix)
        {
            if (TubeAxis != null)
                return new Region2d(); // Not implemented for now, since only 3D cutting corners are allowed

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Plane3d pl = new Plane3d();

            Region2d res = new Region2d();

            // TAC, VOC and LAG are off, flin is true and fixed speed is forced, so only the
            // geometry of the result matters here.
            List<List<Point3DVec>> clines = Calculate(false, false, false, false, mac.ToolDiameter * 0.5, true, true);
            if (clines == null)
                return new Region2d();
            // All paths are concatenated, so the segment from the last point of one path to the
            // first point of the next is also turned into triangles.
            List<Point3DVec> cutting = new List<Point3DVec>();
            foreach (List<Point3DVec> l in clines)
                cutting.AddRange(l);

            foreach (Point3DVec p in cutting)
                p.Transform(matrix);

            double flatAcc = mac.VectorizingAcc;
            if (FlattenAcc > 0)
                flatAcc = FlattenAcc;
            // The flatten accuracy is capped at 0.01 and padded by 0.0001 so the tolerance is
            // never exactly zero.
            flatAcc = Math.Min(flatAcc, 0.01);
            flatAcc += .0001;
            cutting = Point3DVec.Flatten(cutting, flatAcc, false);

            for (int i = 1; i < cutting.Count; i++)
            {
                Point3d p0 = cutting[i - 1].Position;
                Point3d p1 = cutting[i].Position;
                Vector3d v0 = new Vector3d(cutting[i - 1].CutDir);
                Vector3d v1 = new Vector3d(cutting[i].CutDir);
                // Vectors tilted more than 70 degrees from Z are left out of the collision area.
                if (v0.Angle(Vector3d.ZAxis) > ((70) * Math.PI / 180)
                    || v1.Angle(Vector3d.ZAxis) > ((70) * Math.PI / 180))
                    continue;
                // VecDistToPlane normalizes and rescales these vectors in place, so after the two
                // calls v0 and v1 reach from the cut points to the plane. Its return value is not
                // read, and when it returns false the vector keeps unit length.
                v0 = -v0;
                v1 = -v1;

                // The vectors are scaled to reach the plane, so each triangle spans the cut point
                // and its point on that plane.
                VecDistToPlane(p0, v0, pl);
                VecDistToPlane(p1, v1, pl);
                // op0 and op1 are the points on the plane. Only x and y of the four corners are
                // kept for the 2D triangles.
                Point3d op0 = p0 + v0;
                Point3d op1 = p1 + v1;
                Point2d p0s = new Point2d(p0.x, p0.y);
                Point2d p1s = new Point2d(p1.x, p1.y);
                Point2d op0s = new Point2d(op0.x, op0.y);
                Point2d op1s = new Point2d(op1.x, op1.y);
                {
                    Poly2d pd = new Poly2d();
                    pd.Add(p0s);
                    pd.Add(op0s);
                    pd.Add(p1s);
                    pd.Closed = true;
                    pd.Direction = Direction.CW;
                    // The 0.1 square offset gives every triangle a small margin, and the area
                    // check then drops degenerate ones.
                    pd = pd.Offset(0.1, OffsetGapType.Square, 0);
                    Poly2d pd2 = new Poly2d();
                    pd2.Add(op0s);
                    pd2.Add(op1s);
                    pd2.Add(p1s);
                    pd2.Closed = true;
                    pd2.Direction = Direction.CW;
                    pd2 = pd2.Offset(0.1, OffsetGapType.Square, 0);
                    if (pd.Area > 0.000001)
                        res.Add(pd);
                    if (pd2.Area > 0.000001)
                        res.Add(pd2);
                }
            }


            // The end vectors are reversed but not scaled to the plane, so the lead shapes reach
            // only as far as the cut vector length.
            Vector3d v0s = new Vector3d(cutting[0].CutDir);
            Vector3d v1s = new Vector3d(cutting[cutting.Count - 1].CutDir);

            v0s = -v0s;
            v1s = -v1s;

            Point3d sp = cutting[0].Position;
            Point3d se = cutting[cutting.Count - 1].Position;
            Point3d pin = Leadin.Position;
            Point3d pout = Leadout.Position;
            // The corners are the lead-out moved by the last vector, the lead-out, the last cut
            // point, and the last cut point moved by the same vector.
            Point3d pout2 = pout + v1s;
            Poly2d pout3 = new Poly2d();
            pout3.Add(new Point2d(pout2.x, pout2.y));
            pout3.Add(new Point2d(pout.x, pout.y));
            pout3.Add(new Point2d(se.x, se.y));
            pout3.Add(new Point2d((se + v1s).x, (se + v1s).y));
            pout3.Closed = true;
            pout3.Direction = Direction.CW;
            if (pout3.Area > 0.000001)
                res.Add(pout3);
            // Without tilted piercing the first corner equals the lead-in point, so this shape
            // narrows to a triangle between the lead-in, the first cut point and its moved copy.
            Point3d pin3 = new Point3d(pin);
            if (TiltedPiercing)
                pin3 += v0s;
            Poly2d pin2 = new Poly2d();
            pin2.Add(new Point2d(pin3.x, pin3.y));
            pin2.Add(new Point2d(pin.x, pin.y));
            pin2.Add(new Point2d(sp.x, sp.y));
            pin2.Add(new Point2d((sp + v0s).x, (sp + v0s).y));
            pin2.Closed = true;
            pin2.Direction = Direction.CW;
            if (pin2.Area > 0.000001)
                res.Add(pin2);
            // Connect to prev cut point to leadin point
            // And leadout point to next cutting point
            Point2d o0s = new Point2d(sp.x, sp.y);
            Point2d l0s = new Point2d(pin.x, pin.y);
            Point2d o1s = new Point2d(se.x, se.y);
            Point2d l1s = new Point2d(pout.x, pout.y);

            Poly2d pres0 = new Poly2d();
            pres0.Add(o0s);
            pres0.Add(l0s);
            // The lead-in and lead-out connections are swollen by 0.1 so they take up area in the
            // union.
            res.Add(pres0.Swell(0.1));
            Poly2d pres1 = new Poly2d();
            pres1.Add(o1s);
            pres1.Add(l1s);
            res.Add(pres1.Swell(0.1));

            // The union merges the overlapping triangles and swollen lines. An empty region is
            // returned without calling it.
            if (res.Count > 0)
                res = ClipperBoolean.Union(res);
            return res;
        }

        /// <summary>
        /// Outline of the cut projected onto the plane. Each flattened point is moved along its
        /// reversed cut vector to the plane, and its XY position is added in path order.
        /// </summary>
        internal Poly2d GetTablePoly()
        {
            if (TubeAxis != null)
                return new Poly2d(); // Not implemented for now, since only 3D cutting corners are allowed

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            Plane3d pl = new Plane3d();

            Poly2d res = new Poly2d();

            List<List<Point3DVec>> clines = Calculate(false, false, false, false, mac.ToolDiameter * 0.5, true, true);
            if (clines == null)
                return new Poly2d();
            List<Point3DVec> cutting = new List<Point3DVec>();
            foreach (List<Point3DVec> l in clines)
                cutting.AddRange(l);

            double flatAcc = mac.VectorizingAcc;
            if (FlattenAcc > 0)
                flatAcc = FlattenAcc;
            flatAcc = Math.Min(flatAcc, 0.01);
            flatAcc += .0001;
            cutting = Point3DVec.Flatten(cutting, flatAcc, false);

            for (int i = 0; i < cutting.Count; i++)
            {
                Point3d p0 = cutting[i].Position;
                Vector3d v0 = new Vector3d(cutting[i].CutDir);
                // One vector over 70 degrees discards the whole table outline.
                if (v0.Angle(Vector3d.ZAxis) > ((70) * Math.PI / 180))
                    return new Poly2d();
                v0 = -v0;

                VecDistToPlane(p0, v0, pl);
                Point3d op0 = p0 + v0;
                Point2d p0s = new Point2d(op0.x, op0.y);
                res.Add(p0s);
            }
            return res;
        }

        /// <summary>
        /// Rescales v in place so that pt plus v lies on plane p, and returns whether that worked.
        /// Because pt2 is pt plus a unit vector, the parameter t counts units along v. Example: pt
        /// at z 10, v straight down and a plane at z 0 give t 10, so v ends with length 10.
        /// </summary>
        public bool VecDistToPlane(Point3d pt, Vector3d v, Plane3d p)
        {
            // Normalization happens before any check, so a rejected vector also comes back to the
            // caller with length 1.
            v.Normalize();
            Vector3d planeRef = new Vector3d(p.Normal);
            planeRef.Normalize();
            // A vector nearly parallel to the plane (within one degree of 90 degrees to its
            // normal) has no useful intersection.
            if (Math.Abs(v.Angle(planeRef) - (90 * (Math.PI / 180))) < (1 * (Math.PI / 180)))
                return false;
            double t;
            Point3d pt2 = pt + v;
            // Intersections over 1000 units along the vector are ignored and leave v unchanged.
            if (p.ParametricIntersect(pt, pt2, out t) && Math.Abs(t)<1000)
            {
                v.Length = t;
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only when Data5X exists and holds at least one line. The preview methods check it
        /// before calling Calculate.
        /// </summary>
        public bool HasCutting { get { return Data5X != null && Data5X.lines.Count > 0; } }

        public override PrepBase Copy()
        {
            return new PrepCut4(this);
        }

        public override Region2d ToRegion()
        {
            return this.ToRegion(true);
        }

        /// <summary>
        /// Outline of every path as one polyline from its lead-in through the flattened cut points
        /// to its lead-out.
        /// </summary>
        public Region2d ToRegion(bool addrapid)
        {
            Region2d reg = new Region2d();
            if (this.HasCutting)
            {
                Poly2d pl = new Poly2d();

                Material2 mat;
                Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                List<List<Point3DVec>> clines = this.Calculate(false, false, false, false, mac.ToolDiameter * 0.5, true, true);
                // SplitOnOff gives one more path than there are non-speed-up joints. That is the
                // count CalculateLeads needs to return one lead per path, so ls[i] lines up with
                // clines[i].
                List<PrepCut4Lead> ls = this.CalculateLeads(clines, false, null, 0, this.Rapid);
                double flatAcc = mac.VectorizingAcc;
                if (this.FlattenAcc > 0)
                    flatAcc = this.FlattenAcc;
                for (int i = 0; i < clines.Count; i++)
                {
                    List<Point3DVec> r = Point3DVec.Flatten(clines[i], flatAcc, false);
                    pl = new Poly2d();
                    pl.Add(ls[i].Leadin.Position.x, ls[i].Leadin.Position.y);
                    foreach (Point3DVec p in r)
                        pl.Add(p.Position.x, p.Position.y);
                    pl.Add(ls[i].Leadout.Position.x, ls[i].Leadout.Position.y);

                    reg.AddRaw(pl);
                }
            }
            return reg;
        }

        /// <summary>
        /// Gives the same outlines as ToRegion plus display helpers. The caller's lists receive a
        /// circle of pierce size at each lead-in and the XY position of each speed-up joint, so
        /// both lists must not be null. rapids gets a line between consecutive paths and stays null
        /// when there is only one path.
        /// </summary>
        public Region2d ViewRegion(out Region2d rapids, List<Circle2d> circlepiercings, List<Point2d> speedups)
        {
            rapids = null;
            Region2d reg = new Region2d();

            if (this.HasCutting)
            {
                if (MicroJoints != null)
                {
                    foreach (var p in MicroJoints)
                    {
                        if (p.SpeedUp)
                        {
                            speedups.Add(new Point2d(p.pos.X, p.pos.Y));
                        }
                    }
                }

                Poly2d pl = new Poly2d();

                Material2 mat;
                Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                List<List<Point3DVec>> clines = this.Calculate(false, false, false, false, mac.ToolDiameter * 0.5, true, true);
                List<PrepCut4Lead> ls = this.CalculateLeads(clines, false, null, 0, this.Rapid);
                double flatAcc = mac.VectorizingAcc;
                // DeterminePierceDiameter returns a diameter, and half of it becomes the circle
                // radius. A result of 0 or less draws no circle.
                foreach (var l in ls)
                {
                    double rad = CamAPI.DeterminePierceDiameter(mac, mat, l.Piercing);
                    if (rad > 0)
                    {
                        Point2d lp = new Point2d(l.Leadin.Position.x, l.Leadin.Position.y);
                        circlepiercings.Add(new Circle2d(lp,rad*0.5));
                    }
                }


                if (this.FlattenAcc > 0)
                    flatAcc = this.FlattenAcc;
                for (int i = 0; i < clines.Count; i++)
                {
                    List<Point3DVec> r = Point3DVec.Flatten(clines[i], flatAcc, false);
                    pl = new Poly2d();
                    pl.Add(ls[i].Leadin.Position.x, ls[i].Leadin.Position.y);
                    foreach (Point3DVec p in r)
                        pl.Add(p.Position.x, p.Position.y);
                    pl.Add(ls[i].Leadout.Position.x, ls[i].Leadout.Position.y);

                    reg.AddRaw(pl);

                    // From the second path on, a rapid links the previous lead-out end to the next
                    // lead-in start.
                    if (i > 0)
                    {
                        if (rapids == null)
                            rapids = new Region2d();
                        Poly2d rp = new Poly2d();
                        // The previous and the just-added polylines are read as the last two
                        // entries of reg, linking the end of one lead-out to the start of the next
                        // lead-in.
                        rp.Add(reg[reg.Count - 2].End);
                        rp.Add(reg[reg.Count - 1].Start);
                        rapids.Add(rp);
                    }
                }
            }
            return reg;
        }

        /// <summary>
        /// Entry used by the process writer. It finds this operation's index among the current
        /// operations, turns the 2D placement into a 3D matrix and passes the stored rapid. An
        /// exception is shown in a message box and not rethrown, and anything already written to sw
        /// stays there.
        /// </summary>
        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            maxslope = 0;
            try
            {
                // IndexOf returns -1 when this operation is not in the list, which makes
                // GetNextRapid look at index 0.
                int selfIndex = procSet.CurrentOperations.IndexOf(this);
                WriteLispData(sw, indent, mac, mat, out maxslope, procSet, new Matrix3d(mtx),
                    this.Rapid, selfIndex);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Computes the paths with the process settings, finds where the next operation starts,
        /// builds the leads, moves paths and leads by matrix and writes each path with its lead.
        /// maxslope ends as the value from the last path written, because each path call resets it.
        /// </summary>
        internal void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix3d matrix, Poly3d rapid, int selfIndex)
        {
            maxslope = 0;
            // xyonly is passed to Calculate as flin. It is true when the machine controls speed
            // itself or when the newer output format is used.
            bool xyonly = mac.SpeedMode == SpeedMode.ByMachine;
            if (mac.UseDORROTRA2LSP)
                xyonly = true;
            // The bevel compensation radius from the process settings is the radius Calculate uses
            // when ToolDiameter is below 0.
            List<List<Point3DVec>> pts = Calculate(procSet.ApplyTAC, procSet.ApplyVOC, procSet.ApplyLAG, false, procSet.BevelCompensationRadius, xyonly);

            Point3d NextRapidPos;
            double NextRapidZ;
            // The next-rapid result only becomes the exit target of the last path. Earlier
            // micro-joint paths exit toward the following path instead.
            bool HasNextRapid=this.GetNextRapid(selfIndex + 1, procSet, out NextRapidPos, out NextRapidZ, matrix);
            List<PrepCut4Lead> leads = CalculateLeads(pts, HasNextRapid, NextRapidPos, NextRapidZ, rapid);
            // The leads are built in part coordinates and then moved with the same matrix as the
            // points, so both stay aligned.
            if (matrix != null && pts != null)
            {
                foreach (List<Point3DVec> l in pts)
                    foreach (Point3DVec p in l)
                        p.Transform(matrix);
                foreach (PrepCut4Lead l in leads)
                    l.Transform(matrix);
            }

            // Without cutting data, one call still writes a stop, a measure command or a lone
            // rapid. The transform is applied to a new Poly3d built from the rapid.
            if (pts == null)
            {
                if (rapid != null && matrix != null)
                {
                    rapid = new Poly3d(rapid);
                    rapid.Transform(matrix);
                }

                WriteLispData(null, sw, indent, mac, mat, ref maxslope, procSet, matrix, rapid, null);
                return;
            }
            for (int i = 0; i < pts.Count; i++)
            {
                List<Point3DVec> p = pts[i];

                // Only the first path gets a synthetic one-point rapid at RapidPos, and only if
                // RapidPos is not the machine's maximum height and there is no tube or data point.
                if (i == 0 && leads[i].Rapid == null
                    && !Calc.Equals(mac.ZMaxMovement5x, RapidPos)
                    && this.TubeAxis==null
                    && this.DataPoint==null)
                {
                    leads[i].Rapid = new Poly3d();
                    leads[i].Rapid.Add(new Point3d(leads[i].Leadin.Position.x, leads[i].Leadin.Position.y, RapidPos));
                }

                PrepCut4Lead l = leads[i];
                // Each path is written with its own lead, which carries that path's rapid,
                // piercing, lead points and exit target.
                WriteLispData(p, sw, indent, mac, mat, ref maxslope, procSet, matrix, leads[i].Rapid, l);
            }

        }

        /// <summary>
        /// Builds one PrepCut4Lead per path. When the joints match, lead points at each joint are
        /// computed from the path ends. The first path keeps the operation lead-in and rapid, and
        /// the last keeps the operation lead-out and next-rapid data. Each earlier path exits
        /// toward the next path's lead-in.
        /// </summary>
        private List<PrepCut4Lead> CalculateLeads(List<List<Point3DVec>> pts, bool hasNextRapid, Point3d nextRapidPos, double nextRapidZ, Poly3d rapid)
        {
            // Speed-up joints do not split the path, so they are left out of both the count and
            // the lead list.
            List<Microjoint5X> mjts = new List<Microjoint5X>();
            foreach (Microjoint5X j in this.MicroJoints)
                if (!j.SpeedUp)
                    mjts.Add(j);

            List<PrepCut4Lead> res = new List<PrepCut4Lead>();
            // Leads per micro joint need exactly one more cut path than non-speed-up joints. Any
            // other count, for example when a joint falls outside the path, falls back to the
            // single operation-level lead.
            if (mjts.Count == 0 || pts.Count != mjts.Count + 1)
            {
                {   // Plain leadin/leadout, no micro joints
                    PrepCut4Lead l = new PrepCut4Lead();
                    l.HasNextRapid = hasNextRapid;
                    l.NextRapidPos = nextRapidPos;
                    l.NextRapidZ = nextRapidZ;
                    l.Leadin = new Point3DVec(Leadin);
                    l.LeadinPlane = new Vector3d(Leadinplane);
                    l.Leadout = new Point3DVec(Leadout);
                    l.LeadoutPlane = new Vector3d(Leadoutplane);
                    l.Rapid = rapid == null ? null : new Poly3d(rapid);
                    l.Piercing = piercing;
                    l.TiltedPiercing = TiltedPiercing;
                    res.Add(l);
                    return res;
                }
            }
            
            // Recalculate positions and cutting directions for micro joint leads
            // Also add leadin/leadout to them
            Poly3d lin3d = new Poly3d();
            foreach (List<Point3DVec> p0 in pts)
                foreach (Point3DVec p1 in p0)
                    lin3d.Add(new Point3d(p1.Position));
            bool xyPlane = IsInXYPlane(lin3d);

            // Per joint, First is the lead-in for the path after the joint and Second is the
            // lead-out for the path before it.
            List<Pair<Point3DVec, Point3DVec>> mjleads = new List<Pair<Point3DVec, Point3DVec>>();
            for (int i = 0; i < mjts.Count; i++)
            {
                // Joint i sits between path i and path i + 1, so the lead-in of the following path
                // and the lead-out of the preceding path are built from the same joint.
                Point3DVec p1 = pts[i + 1][0];
                Point3DVec p0 = pts[i][pts[i].Count - 1];
                // The last argument is the curve parameter for the tangent: 0 for the start of the
                // next path, 1 for the end of the previous one.
                Vector3d leadin = CalcLead(pts[i + 1], p1, xyPlane,0);
                Vector3d leadout = CalcLead(pts[i], p0, xyPlane, 1);
                Vector3d leadinplane = new Vector3d(p1.CutDir);
                // On a flat path the lead-in plane is forced to straight down instead of the local
                // cut direction.
                if (xyPlane) leadinplane = new Vector3d(0, 0, -1);

                // The feeds of 200 set here are placeholders. The written lead uses the feeds of
                // the cut points next to it.
                Point3DVec Leadin3d = new Point3DVec(p1.Position + leadin * mjts[i].lin, leadinplane, 200, 200);
                // The lead points are moved sideways off the path by the joint's lin and lout
                // lengths along the unit vectors from CalcLead. Example: lin 3 places the lead-in
                // 3 units from the first point of the following path.
                Point3DVec Leadout3d = new Point3DVec(p0.Position + leadout * mjts[i].lout, new Vector3d(p0.CutDir), 200, 200);

                mjleads.Add(new Pair<Point3DVec, Point3DVec>(Leadin3d, Leadout3d));
            }


            // Generate a Preppcut4Lead for each generated path
            for (int i = 0; i < pts.Count; i++)
            {
                PrepCut4Lead l = new PrepCut4Lead();
                Poly3d rap = null;

                if (i == 0)
                {   // First path gets leadin/rapid/micro.lout
                    l.HasNextRapid = false;
                    // This is true whenever the method gets this far, because a micro-joint split
                    // always produces at least two paths.
                    if (pts.Count > 0)
                        l.HasNextRapid = true;
                    // The exit of the first path goes to the lead-in of the second path, and
                    // NextRapidZ stays 0.
                    l.NextRapidPos = new Point3d(mjleads[i].First.Position);
                    l.Leadin = new Point3DVec(Leadin);
                    l.LeadinPlane = new Vector3d(Leadinplane);
                    l.Leadout = new Point3DVec(mjleads[i].Second);
                    l.LeadoutPlane = new Vector3d(mjleads[i].Second.CutDir);
                    l.Rapid = rapid == null ? null : new Poly3d(rapid);
                    l.Piercing = piercing;
                    l.TiltedPiercing = TiltedPiercing;
                    if (pts.Count > 1)
                        l.MicroJoint = true;

                }
                else if (i == pts.Count - 1)
                {   // Last path gets micro.lin/outrapid/leadout
                    // Only the last path exits using the operation's own next-rapid data from
                    // GetNextRapid.
                    l.HasNextRapid = hasNextRapid;
                    l.NextRapidPos = nextRapidPos;
                    l.NextRapidZ = nextRapidZ;
                    l.Leadin = new Point3DVec(mjleads[i - 1].First);
                    l.LeadinPlane = new Vector3d(mjleads[i - 1].First.CutDir);
                    l.Leadout = new Point3DVec(Leadout);
                    l.LeadoutPlane = new Vector3d(Leadoutplane);
                    // Only the first path carries the operation's rapid. Later paths start at
                    // their joint lead-in without one.
                    l.Rapid = rap;
                    // Piercing settings of the joint in front of a path (index i - 1) apply to
                    // that path's lead-in.
                    l.Piercing = mjts[i - 1].piercing;
                    l.TiltedPiercing = mjts[i - 1].TiltedPiercing;
                }
                else
                {   // Middle paths gets micro.lin/lout
                    l.HasNextRapid = true;
                    l.NextRapidPos = new Point3d(mjleads[i].First.Position);
                    l.Leadin = new Point3DVec(mjleads[i - 1].First);
                    l.LeadinPlane = new Vector3d(mjleads[i - 1].First.CutDir);
                    l.Leadout = new Point3DVec(mjleads[i].Second);
                    l.LeadoutPlane = new Vector3d(mjleads[i].Second.CutDir);
                    l.Rapid = rap;
                    l.Piercing = mjts[i - 1].piercing;
                    l.TiltedPiercing = mjts[i - 1].TiltedPiercing;
                    // MicroJoint keeps the exit at cut height in WriteLispData. The first path
                    // sets it as well when more than one path exists, while the last path leaves
                    // it false.
                    l.MicroJoint = true;
                }
                res.Add(l);
            }
            return res;
        }

        /// <summary>
        /// Returns a unit vector perpendicular to both the path tangent and the tool direction at
        /// one end of pts. par 0 uses the start tangent and par 1 the end tangent. On flat cuts the
        /// tool direction is straight down, otherwise it is the reversed cut vector at pos.
        /// </summary>
        private Vector3d CalcLead(List<Point3DVec> pts, Point3DVec pos, bool xyplane,double par)
        {
            Poly3d pl = new Poly3d();
            foreach (Point3DVec p in pts)
                pl.Add(new Point3d(p.Position));
            pl.Clean(0.000001);
            Vector3d toolDir = -pos.CutDir;
            if (xyplane)
                toolDir = new Vector3d(0, 0, -1);
            Vector3d tan = pl.Tangent(par);

            // The cross product with the tool direction gives a vector perpendicular to the path.
            // Swapping the tangent sign for tool-on-left puts the lead on the compensation side.
            if (this.Compensation == Compensation.ToolOnLeft)
                tan = toolDir.Cross(-tan);
            else
                tan = toolDir.Cross(tan);
            tan.Normalize();
            return tan;
        }

        /// <summary>
        /// True when all points fit in a z band of 0.1. Unlike IsOnXYPlane it ignores arc points.
        /// </summary>
        private bool IsInXYPlane(Poly3d pl)
        {
            double zmin = double.MaxValue;
            double zmax = double.MinValue;
            foreach (Point3d p in pl.Points)
            {
                if (p.z < zmin) zmin = p.z;
                if (p.z > zmax) zmax = p.z;
                // Checked on every point so the loop can stop as soon as the z span exceeds 0.1.
                if (Math.Abs(zmax - zmin) > 0.1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reports where the exit after this operation goes: either a position, which is the start
        /// of the next operation's rapid, or a height. Only the four checked cut types count.
        /// Anything else, or no next operation, falls back to EndRapidPos.
        /// </summary>
        private bool GetNextRapid(int nextIndex, ProcessSettings procSet, out Point3d NextRapidPos, out double NextRapidZ, Matrix3d matrix)
        {
            NextRapidZ=0;
            NextRapidPos=null;
            // The next operation supplies either the start of its rapid or, if it has none, its
            // rapid height. In both cases a next rapid exists, even when the height is 0.
            if (nextIndex < procSet.CurrentOperations.Count)
            {
                // PrepCut3d targets are returned without any inverse transform. Only the PrepCut4
                // targets below are mapped back.
                if (procSet.CurrentOperations[nextIndex] is PrepCut3d || procSet.CurrentOperations[nextIndex] is PrepCut3dSlave)
                {
                    PrepCut3d p1 = procSet.CurrentOperations[nextIndex] as PrepCut3d;
                    if (p1 != null)
                    {
                        if (p1.Rapid != null && p1.Rapid.NodeCount > 0)
                        {
                            NextRapidPos = new Point3d(p1.Rapid.Start);
                            return true;
                        }
                        else
                        {
                            NextRapidZ = p1.RapidPos;
                            return true;
                        }
                    }
                    PrepCut3dSlave ps = procSet.CurrentOperations[nextIndex] as PrepCut3dSlave;
                    if (ps != null)
                    {
                        if (ps.Rapid != null && ps.Rapid.NodeCount > 0)
                        {
                            NextRapidPos = new Point3d(ps.Rapid.Start);
                            return true;
                        }
                        else
                        {
                            NextRapidZ = ps.RapidPos;
                            return true;
                        }
                    }
                }
            }

            if (nextIndex < procSet.CurrentOperations.Count)
            {
                if (procSet.CurrentOperations[nextIndex] is PrepCut4 || procSet.CurrentOperations[nextIndex] is PrepCut4Slave)
                {
                    PrepCut4 p1 = procSet.CurrentOperations[nextIndex] as PrepCut4;
                    if (p1 != null)
                    {
                        if (p1.Rapid != null && p1.Rapid.NodeCount > 0)
                        {
                            NextRapidPos = new Point3d(p1.Rapid.Start);
                            // The inverse transform is applied only when the operation before the
                            // next one is a slave. That applies when this method runs for a
                            // slave's master.
                            if (procSet.CurrentOperations[nextIndex - 1] is PrepCut4Slave && matrix != null)
                                NextRapidPos.Transform(matrix.Inverse);
                            return true;
                        }
                        else
                        {
                            NextRapidZ = p1.RapidPos;
                            return true;
                        }
                    }
                    PrepCut4Slave ps = procSet.CurrentOperations[nextIndex] as PrepCut4Slave;
                    if (ps != null)
                    {
                        if (ps.Rapid != null && ps.Rapid.NodeCount > 0)
                        {
                            // A slave's rapid start is always mapped back through the inverse
                            // matrix when a matrix is given.
                            NextRapidPos = new Point3d(ps.Rapid.Start);
                            if (matrix != null)
                                NextRapidPos.Transform(matrix.Inverse);
                            return true;
                        }
                        else
                        {
                            NextRapidZ = ps.RapidPos;
                            return true;
                        }
                    }
                }
            }
            // With no following cut operation, an end height of 0 or more still counts as a next
            // rapid. The default of -1 means none.
            if (this.EndRapidPos >= 0)
            {
                NextRapidZ = this.EndRapidPos;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes one path. The order is: rapid for an empty path, the stop or measure shortcuts,
        /// dividing and vector changes, abrasive switch-off splits, tube rotation, tilt
        /// suppression, head angles, probe and pre-piercing, the rapid or direct cut-on move, the
        /// cut-on command, feed clamping, cutting moves, lead-out and exit. abrpoints is null when
        /// there is no cutting.
        /// </summary>
        private void WriteLispData(List<Point3DVec> abrpoints, StringWriter sw, int indent, Machine2 mac, Material2 mat, ref double maxslope, ProcessSettings procSet, Matrix3d matrix, Poly3d rapid, PrepCut4Lead lead)
        {
            // tilt starts from the tilted-piercing setting and is passed to every positioning move
            // written for this path.
            bool tilt = this.TiltedPiercing;
            if (this.Marking)
            {
                Vector3d v0 = abrpoints[0].CutDir.Normalized;
                // A marking vector that is not exactly +Z forces tilted positioning.
                if (v0.x != 0 || v0.y != 0 || v0.z != 1)
                    tilt = true;
            }
            maxslope = 0;

            // ABC Points
            bool hascutting = abrpoints != null;

            // With no cutting only the rapid is written, with zero head angles and no reference
            // text.
            if (!hascutting && rapid != null &&
                    rapid.NodeCount > 0)
            {
                WriteRapid(sw, indent, rapid, hascutting, new Vector3d(0, 0, 0), MapMessages.Message50, tilt);

            }

            // A stop operation writes only its stop and returns without any cutting.
            if (this.Stop)
            {
                Point3d p = new Point3d(this.StopPos);
                if (matrix != null)
                    p.Transform(matrix);
                if (mac.UseDORROTRA2LSP)
                {
                    ProcessForm2.WriteCommand(sw, 2, MapMessages.Message4009, true, p, null, 0, new Vector3d(0, 0, 0), tilt, null);
                    ProcessForm2.WriteCommand(sw, 2, MapMessages.Message4010, 7, ConditionalStop, StopMessage);
                }
                else
                    ProcessForm2.WriteCommand(sw, 2, MapMessages.Message4011, p.x, p.y, p.z, StopMessage, ConditionalStop);
                return;
            }
            // In the older output format nothing is written for a measure point, but the method
            // still returns before any cutting.
            if (this.MeasurePoint != null)
            {
                if (mac.UseDORROTRA2LSP)
                {
                    Point3DVec mp = new Point3DVec(MeasurePoint);
                    if (matrix != null)
                        mp.Transform(matrix);
                    // The approach move goes to the measure position plus its vector, and the
                    // measure command follows it.
                    ProcessForm2.WriteCommand(sw, 2, MapMessages.Message4009, true, mp.Position + mp.CutDir, null, 4, new Vector3d(0, 0, 0), tilt, null);
                    ProcessForm2.WriteCommand(sw, 2, MapMessages.Message4012, mp.Position, mp.CutDir, MeasureAttribute);
                    MinZ = MaxZ = mp.Position.Z;
                }
                return;
            }

            if (!hascutting)
                return;

            // The machine's VectorizingAcc is replaced by this operation's accuracy while the path
            // is divided and set back to savegap afterwards, so the divider works to the operation
            // tolerance.
            double savegap = mac.VectorizingAcc;
            double gap = mac.VectorizingAcc;
            if (FlattenAcc > 0)
                gap = FlattenAcc;
            mac.VectorizingAcc = gap;
            double maxDeviationAngle = 3;

            List<Point3DVec> optpath = null;
            // The optimizer runs only in the newer format. When it is not run or returns null, the
            // path is divided with 3 degrees of maximum vector deviation and 0.01.
            if (mac.UseDORROTRA2LSP)
                optpath = OptimizeToolpathForm.Optimize(abrpoints, UseTac(procSet.ApplyTAC, mac), this.TubeAxis != null);
            if (optpath != null)
            {
                abrpoints = optpath;
            }
            else
                abrpoints = ToolpathDivider3d5x.DivideToolpath3d5x(UseTac(procSet.ApplyTAC, mac), abrpoints, mac, mat, procSet, maxDeviationAngle * (Math.PI / 180), 0.01, TubeAxis != null);

            // The fixed vector is moved by the placement matrix before it replaces the cut
            // vectors.
            if (FixedVector != null)
            {
                Vector3d fixedvec= new Vector3d(FixedVector);
                fixedvec.Transform(matrix);
                HandleFixedVector(abrpoints, mac, procSet, fixedvec);
            }

            mac.VectorizingAcc = savegap;

            // Besides returning the length, this call refreshes MaxFeed, MinFeed, MaxZ and MinZ
            // for this path.
            double MinMaxLength = CalcMinMaxLength(abrpoints);

            // Lead lengths from the lead points to the path ends, measured in 3D before any tube
            // rotation.
            double lilen = lead.Leadin.Position.Distance(abrpoints[0].Position);
            double lolen = lead.Leadout.Position.Distance(abrpoints[abrpoints.Count - 1].Position);
            PrepCut3d.Point3DVec abrasiveOffNode = null;
            PrepCut3d.Point3DVec waterOffNode = null;
            if (!Marking && mac.AWJFlyingAbrasive && mac.UseDORROTRA2LSP)
            {
                // Feed is in units per minute. Dividing by 60 gives per second, so the lead-out
                // time is lolen / (Feed2 / 60). Example: 6 mm at 120 mm/min takes 3 s.
                double timex = lolen / (abrpoints[abrpoints.Count - 1].Feed2 / 60);

                // The lead-out time is subtracted from both delays, so the abrasive and water
                // stops inside the cut are reached earlier by only the remaining time. A negative
                // remainder is clamped to 0.
                double abrstoptime = mac.AWJDelayAbrasiveWaterOff - timex;
                double stoptime = mac.AWJDelayAfterCutting - timex;

                abrstoptime = Math.Max(0, abrstoptime);
                stoptime = Math.Max(0, stoptime);

                // Each split inserts or picks a point and returns it. WriteCutting writes the
                // switch-off command when it reaches exactly that object.
                if (mac.AWJDelayAbrasiveWaterOff > 0)
                    abrpoints = ExperimentalPrematureAbrasiveSplit(Math.Max(0, abrstoptime), abrpoints, out abrasiveOffNode);
                if (mac.AWJDelayAfterCutting > 0)
                    abrpoints = ExperimentalPrematureAbrasiveSplit(Math.Max(0, stoptime), abrpoints, out waterOffNode);
            }


            // One length per segment, taken before tube rotation and tilt suppression.
            // WriteCutting uses them by segment index.
            double[] segmentLengths = CalcSegmentLenghts(abrpoints);

            if (this.TubeAxis != null)
            {
                // TubeAxis is transformed in place for ModifyForTube and then restored, so
                // repeated output runs never transform it more than once.
                Line3d oldAxis = new Line3d(this.TubeAxis);
                TubeAxis.Transform(matrix);
                this.ModifyForTube(abrpoints, mac, procSet, lead);
                // No need to modify this since it will be readded for every call
                this.TubeAxis = oldAxis;
            }
            if (this.SupressTilt)
                SupressTilting(abrpoints, lead);

            Vector3d zTool = -Vector3d.ZAxis;
            // Retrieve max slope
            for (int i = 0; i < abrpoints.Count; i++)
                maxslope = Math.Max(maxslope, GetToolVector(i, abrpoints).Angle(zTool));
            // One 2D arc or line per segment in point order, so Arc(i - 1) is the segment that
            // ends at point i.
            Poly2d cutting2d = ProjectCuttingTo2d(abrpoints, mac);
            double lead1 = 0, lead2 = 0, ang = 0;
            // The inclusion values are only used by the older cut-on command, and a failed
            // calculation sets all three to 0.
            if (!CommandProcess2.TangentialInclusion(cutting2d, ref lead1, ref lead2, ref ang, 0))
                lead1 = lead2 = ang = 0;

            int cutonFlags = 0;
            // Bits of the cut-on flag word: 0x10 is always set; 0x02 starts with tilt; 0x01
            // pierces with tilt; 0x80 turns off speed ramping; 0x40 uses TAC with compensation;
            // 0x100 is added later for the last cut.
            cutonFlags |= 0x10;
            if (!this.SupressTilt)
            {
                cutonFlags |= 0x02;                                  // Start with tilt
                if (lead.TiltedPiercing)
                    cutonFlags |= 0x01;                              // Piercing with tilt
            }
            if (this.NoSpeedRamping)
                cutonFlags |= 0x80;
            if (UseTac(procSet.ApplyTAC, mac) &&
                Compensation != Compensation.Off &&
                Compensation != Compensation.Unknown)
                cutonFlags |= 0x40;

            // Tool direction at the cut-on and its angle in XY. The tilt step below may change
            // both and fills planeAngles with one angle per point.
            Vector3d toolDir = this.GetToolVector(0, abrpoints);
            double cutonPlaneAngle = new Vector2d(toolDir.x, toolDir.y).Angle;

            List<double> planeAngles = new List<double>();
            if (this.TubeAxis != null)
                FixCAxisTiltsFor3d(ref toolDir, ref cutonPlaneAngle, planeAngles, abrpoints, mac.HeadMinTiltSixAxis);
            else
                FixCAxisTiltsFor3d(ref toolDir, ref cutonPlaneAngle, planeAngles, abrpoints, mac.HeadMinTilt);

            // Running output position and C value. WriteCutting updates them by reference, and the
            // lead-out starts from them.
            double pntx = abrpoints[0].Position.X;
            double pnty = abrpoints[0].Position.Y;
            double pntz = abrpoints[0].Position.Z;
            double pntC = abrpoints[0].C;

            Point3d cutOn = new Point3d(lead.Leadin.Position);
            double cutOnX = cutOn.X;
            double cutOnY = cutOn.Y;
            double cutOnZ = cutOn.Z;
            double cutOnC = lead.Leadin.C;

            // Head angles per point for the newer format. They stay null in the older format,
            // where every later use either checks for null or sits inside a newer-format branch.
            List<AB5XVEC> abvecs = null;
            if (mac.UseDORROTRA2LSP)
            {
                // Without 5-axis kinematics each point gets a default entry, so abvecs[i] exists
                // for every point index.
                if (mac.Has5XKinematics)
                    abvecs = HeadAdjustForm.Calculate(abrpoints, mac.GetHeadDefinition(), this.ToggleStart, mac.HeadPos);
                else
                {
                    abvecs = new List<AB5XVEC>();
                    foreach (var a in abrpoints)
                        abvecs.Add(new AB5XVEC());
                }
                bool allZero = true;
                foreach (var abv in abvecs)
                    if (abv.Major != 0 || abv.Minor != 0)
                    {
                        allZero = false;
                        break;
                    }
                // If every head vector is zero, the primary head axis is parked at the machine's
                // parking angle in radians. Example: a parking angle of 90 degrees gives about
                // 1.5708.
                if (allZero)
                    foreach (var abv in abvecs)
                    {
                        abv.Major = mac.HeadPrimaryParkingAngle * (Math.PI / 180);
                        abv.RewindMajor = abv.Major;
                    }
            }

            // Write all the cut (Lispcoms)

            // DataPoint
            string TACOverride = MapMessages.Message50;
            if (this.DataPoint != null)
            {
                // The probe mode is 4 for marking, 1 for stationary or circular piercing and 0
                // otherwise.
                int probe = this.Marking ? 4 : 0;
                if (!this.Marking)
                {
                    if (lead.Piercing == PiercingType.Stationary ||
                        lead.Piercing == PiercingType.Circular)
                    {
                        probe = 1;
                    }
                }
                if (mac.UseDORROTRA2LSP)
                {
                    Point3d p = new Point3d(DataPoint.Position);
                    p.Transform(matrix);
                    // The probe's head angles are solved from the reversed probe vector, using the
                    // first point's primary angle as a hint. C is taken from the first cut point.
                    Vector3d ab = HeadAdjustForm.ABC(mac.GetHeadDefinition(), mac.HeadPos, new Vector3d(-DataPoint.CutDir), abvecs[0].Major);
                    if (ab == null)
                        ab = new Vector3d(0, 0, 0);
                    ab.z = abrpoints[0].C;
                    // With sw null the command comes back as text and is kept in TACOverride. It
                    // is written after the rapid, or instead of the direct cut-on move.
                    TACOverride = ProcessForm2.WriteCommand(null, indent, MapMessages.Message4050, p, ab, this.DataPoint.CutDir, probe, this.DataPointProbeDir);
                }
                else
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4050, DataPoint.Position.x, DataPoint.Position.y, DataPoint.Position.z, this.DataPoint.CutDir, probe);
            }

            // A local piercing type is used because pre-piercing can turn it into AirStart once
            // the piercing has been handed to the process settings.
            PiercingType piercing = lead.Piercing;
            // Any piercing other than drilling, stationary or circular sets procSet.PrePiercing to
            // null, so only those three leave an entry behind.
            if (procSet.PrePiercing != null)
            {
                // Drilling falls back to circular piercing when the machine has no drilling tools.
                if (piercing == PiercingType.Drilling && !mac.HasDrillingTools)
                {
                    piercing = PiercingType.Circular;
                }
                if (piercing == PiercingType.Drilling)
                {
                    procSet.PrePiercing.X = cutOnX;
                    procSet.PrePiercing.Y = cutOnY;
                    procSet.PrePiercing.Z = cutOnZ;
                    procSet.PrePiercing.Diameter = mac.DrillDiameter;
                    procSet.PrePiercing.Drill = true;
                    // The first cut vector's length is used as the drill depth.
                    procSet.PrePiercing.DrillDepth = abrpoints[0].CutDir.Length;
                    procSet.PrePiercing.ABC = (abvecs != null) ? new Vector3d(abvecs[0].Major, abvecs[0].Minor, cutOnC) : null;
                    piercing = PiercingType.AirStart;
                }
                else if (piercing == PiercingType.Stationary || piercing == PiercingType.Circular)
                {
                    procSet.PrePiercing.X = cutOnX;
                    procSet.PrePiercing.Y = cutOnY;
                    procSet.PrePiercing.Z = cutOnZ;
                    procSet.PrePiercing.Ptype = (int)piercing;
                    procSet.PrePiercing.Leadname = MapMessages.MessageStandard;
                    procSet.PrePiercing.Nodename = this.Name;
                    // Without tilted piercing only the z part of the tool direction is passed on.
                    procSet.PrePiercing.Cutdir = (this.TiltedPiercing) ? new Vector3d(toolDir) : new Vector3d(0, 0, toolDir.z);
                    procSet.PrePiercing.Flag = cutonFlags;
                    procSet.PrePiercing.Leadplane = new Vector3d(-lead.LeadinPlane);
                    procSet.PrePiercing.CAxis = 0;
                    procSet.PrePiercing.ABC = (abvecs != null) ? new Vector3d(abvecs[0].Major, abvecs[0].Minor, 0) : null;
                    // Without tilted piercing the pre-piercing head angles are all zero.
                    if (!this.TiltedPiercing)
                        procSet.PrePiercing.ABC = (abvecs != null) ? new Vector3d(0, 0, 0) : null;
                    procSet.PrePiercing.Drill = false;
                    piercing = PiercingType.AirStart;
                }
                else procSet.PrePiercing = null;
            }

            // The rapid ends with the head at the cut-on angles. When a data point was written,
            // its command text follows the last rapid node.
            if (rapid != null && rapid.NodeCount > 0)
            {
                Vector3d cutOnABC = null;
                if (mac.UseDORROTRA2LSP)
                    cutOnABC = new Vector3d(abvecs[0].Major, abvecs[0].Minor, pntC);

                WriteRapid(sw, indent, rapid, hascutting, cutOnABC, TACOverride, tilt, cutonFlags);
            }
            else if (mac.UseDORROTRA2LSP)
            {
                // Without a rapid in the newer format, the data-point text takes the place of the
                // move to the cut-on when there is one.
                if (TACOverride != MapMessages.Message50)
                    sw.WriteLine(TACOverride);
                else
                {                    // rapid jump straight to cuton
                    // For tubes the move goes to RapidPos above the tube axis start z, and no
                    // cut-on flags are passed.
                    if (TubeAxis != null)
                    {
                        double rh = this.RapidPos + this.TubeAxis.Start.z;
                        ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4009, true,
                            new Point3d(cutOnX, cutOnY, rh), null, 4, new Vector3d(abvecs[0].Major, abvecs[0].Minor, cutOnC), tilt, null);

                    }
                    else ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4009, true,
                           new Point3d(cutOnX, cutOnY, cutOnZ), null, 4, new Vector3d(abvecs[0].Major, abvecs[0].Minor, cutOnC), tilt, cutonFlags);
                }
            }


            if (Marking)
            {
                // This needs at least two points. The start tangent of the first segment gives the
                // marking direction in XY.
                Vector3d tan = new Arc3d(abrpoints[0].Position, abrpoints[0].ArcPos, abrpoints[1].Position).Tangent(0);
                if (mac.UseDORROTRA2LSP)
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4051, new Point3d(pntx, pnty, pntz),
                    Attribute, MinMaxLength, new Vector3d(abvecs[0].Major, abvecs[0].Minor, pntC), null,
                    (SupressTilt) ? null : toolDir.Normalized,
                    new Vector2d(tan.x, tan.y).Angle, maxslope, true);
                else
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4051, pntx, pnty, pntz,
                        this.Attribute, MinMaxLength, pntC, null, (SupressTilt) ? null : toolDir,
                        new Vector2d(tan.x, tan.y).Angle, maxslope, true);
                // Marking points get unit cut vectors after the cut-on, so later code sees
                // direction only.
                foreach (Point3DVec point in abrpoints)
                    point.CutDir.Normalize();
            }
            else
            {
                if (mac.UseDORROTRA2LSP)
                {
                    // The extents cover both lead points and every segment in XY.
                    Extents2d ex = GetExtents(abrpoints, lead.Leadin.Position, lead.Leadout.Position);
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4052, true, ex, 0);

                    // 0x100 is added after pre-piercing took its copy of the flags, so only the
                    // cut-on command carries the last-cut bit.
                    if (procSet.IsLastCut(this))
                        cutonFlags |= 0x100;
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4053, true, new Point3d(pntx, pnty, pntz),
                        this.Compensation, (int)piercing, (int)abrpoints[0].Q, MinMaxLength,
                        0.0, 0.0, MapMessages.MessageStandard, this.Name, 0,
                        new Point3d(cutOnX, cutOnY, cutOnZ), 0.0, abrpoints[0].Feed, toolDir, cutonFlags,
                        maxslope, cutting2d.Arc(0).StartTangent, -lead.LeadinPlane, (abvecs != null) ? new Vector3d(abvecs[0].Major, abvecs[0].Minor, pntC) : (object)pntC, lilen, this.Attribute);
                }
                else
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4053, true, pntx, pnty, pntz,
                        this.Compensation, (int)piercing, (int)abrpoints[0].Q, MinMaxLength, 0.0, 0.0,
                        MapMessages.MessageStandard, this.Name, lead1, lead2, ang, 0, cutOnX, cutOnY,
                        cutOnZ, 0.0, abrpoints[0].Feed, toolDir, cutonFlags, maxslope, cutting2d.Arc(0).StartTangent, lead.LeadinPlane, cutonPlaneAngle,
                        ToolDiameter, lead.LeadoutPlane, ((this.ToggleStart) ? 1 : 0), pntC, (abvecs != null) ? new Vector3d(abvecs[0].Major, abvecs[0].Minor, pntC) : (object)pntC, lilen, this.Attribute);
            }

            // Feed clamping for the newer format. A segment's linear feed is lowered when the head
            // axes need longer to turn than the linear move takes.
            if (abvecs != null && mac.UseDORROTRA2LSP && mac.ClampLinearFeed)
            {
                // Clamping should be calculated for machine.cs
                double mindist = Math.Pow(0.1, mac.DecimalsMovement) * 1.0001;
                // mindist is one step of the last output decimal, slightly enlarged. Example: 3
                // decimals give 0.0010001, and in non-metric drawings that is divided by 25.4.
                if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric)
                    mindist /= 25.4;
                bool hasClamping = false;
                for (int i = 1; i < abrpoints.Count; i++)
                {
                    double a00 = abvecs[i - 1].Major;
                    double b00 = abvecs[i - 1].Minor;
                    double a11 = abvecs[i].Major;
                    double b11 = abvecs[i].Minor;
                    Arc3d arc = new Arc3d(abrpoints[i - 1].Position, abrpoints[i - 1].ArcPos, abrpoints[i].Position);
                    double x = Math.Abs(arc.StartPoint.x - arc.EndPoint.x);
                    double y = Math.Abs(arc.StartPoint.y - arc.EndPoint.y);
                    double z = Math.Abs(arc.StartPoint.z - arc.EndPoint.z);

                    // Segments that move less than mindist on every axis keep their feeds.
                    if (x > mindist
                        || y > mindist
                        || z > mindist)
                    {
                        // Here we should clamp
                        double f1 = abrpoints[i - 1].Feed;
                        double f2 = abrpoints[i - 1].Feed2;
                        // The mean of start and end feed, converted from per minute to per second.
                        double fa0 = (f1 + f2) * 0.5 / 60;
                        // t is the time this segment takes at the mean feed. If the head axes need
                        // longer (tr), the linear feed is lowered so both finish together.
                        double t = arc.Length / fa0;

                        // Changes of the two head angles over the segment, converted to degrees.
                        double da = (Math.Abs(a11 - a00)) * 180 / Math.PI;
                        double db = (Math.Abs(b11 - b00)) * 180 / Math.PI;
                        // AccelTime is given degrees and speeds in degrees per minute. Its result
                        // is divided by 1000, which treats it as milliseconds.
                        double ta = Calc.AccelTime(da, mac.HeadPrimaryMaxSpeed*60,mac.AxisAcceleration) * 0.001;
                        double tb = Calc.AccelTime(db, mac.HeadSecondaryMaxSpeed*60,mac.AxisAcceleration) * 0.001;
                        double tr = Math.Max(ta, tb);
                        if (tr > t)
                        {
                            double l = arc.Length;
                            if (l <= 0)
                            {
                                // For a pure head rotation the length of the arc is 0. The
                                // distance moved by the cut-vector tips is used instead, so the
                                // feed is never divided by 0.
                                l = (abrpoints[i - 1].Position + abrpoints[i - 1].CutDir).Distance(
                                    abrpoints[i].Position + abrpoints[i].CutDir);
                            }
                            // Example: a 2 mm segment and 0.5 s head time give 60 * 2 / 0.5 = 240
                            // per minute.
                            fa0 = 60 * l / tr;
                            // Both feeds of the segment start get the clamped value, so the
                            // segment runs at one constant speed.
                            abrpoints[i - 1].Feed = fa0;
                            abrpoints[i - 1].Feed2 = fa0;
                        }
                    }
                }
                if (hasClamping)
                {
                    if (mac.SpeedMode == SpeedMode.ByMachine)
                    {
                        RebalanceFeeds(abrpoints, 300);
                    }
                }
            }

            // WriteCutting advances pntx, pnty, pntz and pntC to the last written position and
            // returns the last tool direction and 2D arc for the lead-out.
            Arc2d lastArc;
            this.WriteCutting(abrpoints, sw, indent, mac, segmentLengths, cutting2d, planeAngles, ref pntx, ref pnty, ref pntz, ref pntC,
                out toolDir, out lastArc, abvecs,abrasiveOffNode,waterOffNode);

            // Lead-out data: the last cut point, the last tool direction, the last head angles or
            // C, and the lead-out position.
            Point3d b0 = abrpoints[abrpoints.Count-1].Position;
            Vector3d b1 = toolDir;
            object b3 = (abvecs != null) ? new Vector3d(abvecs[abvecs.Count - 1].Major, abvecs[abvecs.Count - 1].Minor, pntC) : (object)pntC;
            Point3d b4 = new Point3d(lead.Leadout.Position);

            // Leadout

            Arc2d leadout = new Arc2d(new Point2d(b0.x, b0.y), new Point2d(b4.x, b4.y), 0);

            // The lead-out is a straight XY line from the last cut point to the lead-out position.
            // The current position moves to its end even when the line is too short to be written.
            pntx = leadout.End.X;
            pnty = leadout.End.Y;
            pntz = b4.Z;
            pntC = lead.Leadout.C;

            // Leads of 0.001 or less are not written. The lead-out uses the last point's Feed for
            // both ends, with flag 2.
            if (lolen > 0.001)
                CommandProcess2.WriteArcOrLine(sw, leadout, b4.z, 0, 0, indent,
                    abrpoints[abrpoints.Count - 1].Feed, abrpoints[abrpoints.Count - 1].Feed,
                    (2), PrepCut.TurnAngle(lastArc, leadout), b1, planeAngles[planeAngles.Count - 1],
                    false, b3, lolen);


            int idt = 1;
            // The default exit height is the machine's maximum 5-axis height plus the current z.
            Point3d nextRapidPos = new Point3d(pntx, pnty, mac.ZMaxMovement5x);
            nextRapidPos.z+=pntz;
            // With a target position, the exit goes there with type 2. On micro-joint paths the z
            // of that same point object is set to the cut height and the type goes back to 1. No
            // copy is made, so the lead's own NextRapidPos changes too.
            if (lead.HasNextRapid && lead.NextRapidPos != null)
            {
                idt = 2;
                nextRapidPos = lead.NextRapidPos;
                if (lead.MicroJoint)
                {
                    // This is a temporary hack since the lispco reader uses the current xy positions as startpoint for G1/G2.
                    // This will lead to a slightly longer shortest path distance for variable volume cutting, but can be removed when the lispco is fixed
                    nextRapidPos.z = pntz;
                    idt = 1;
                }
            }
            else if (lead.HasNextRapid)
            {
                // With only a height, the exit keeps the current XY and goes to that height. For
                // tubes the height is measured from the tube axis start.
                nextRapidPos.z = lead.NextRapidZ;
                if (TubeAxis != null)
                    nextRapidPos.z =lead.NextRapidZ + TubeAxis.Start.z;
            }
            else if (this.TubeAxis != null)
            {
                nextRapidPos.z = this.RapidPos;
                nextRapidPos.z += pntz;
                // For tubes the exit height ends up as RapidPos over the tube axis start. The two
                // lines before it have no lasting effect.
                nextRapidPos.z = this.RapidPos + this.TubeAxis.Start.z;
            }
            // Marking and cutting use different exit commands, and both receive the exit type and
            // the target.
            if (mac.UseDORROTRA2LSP)
            {
                if (Marking)
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4054, true, idt,
                        new Point3d(nextRapidPos.x, nextRapidPos.y, nextRapidPos.z));
                else ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4055, true, idt,
                    new Point3d(nextRapidPos.x, nextRapidPos.y, nextRapidPos.z));
            }
            else
            {
                if (Marking)
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4054, true, idt,
                        nextRapidPos.x, nextRapidPos.y, nextRapidPos.z);
                else ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4055, true, idt,
                    nextRapidPos.x, nextRapidPos.y, nextRapidPos.z);
            }
        }

        /// <summary>
        /// Bounding box in XY of both lead points and every segment. Arcs count with their full
        /// extents, not only their end points.
        /// </summary>
        private Extents2d GetExtents(List<Point3DVec> abrpoints, Point3d lin, Point3d lout)
        {
            Extents2d ex = new Extents2d();
            ex.Append(new Point2d(lin.x,lin.y));
            ex.Append(new Point2d(lout.x, lout.y));
            for (int i = 1; i < abrpoints.Count; i++)
            {
                Arc2d pieceArc = new Arc3d(abrpoints[i - 1].Position, abrpoints[i - 1].ArcPos, abrpoints[i].Position)
                    .ToArc2d(0);
                ex.Append(pieceArc.Extents);
            }
            return ex;
        }

        /// <summary>
        /// The feeds are first joined at shared points and then limited by acc, using v² = v0² +
        /// 2·a·s in both directions. acc * 3600 converts per-second² into per-minute² units.
        /// Example: acc 300 and a 1 mm segment from Feed2 100 allow sqrt(100² + 2 * 1,080,000 * 1)
        /// ≈ 1473.
        /// </summary>
        public static void RebalanceFeeds(List<Point3DVec> pl, double acc)
        {
            for (int i = 0; i < pl.Count; i++)
            {
                Point3DVec l = pl[i];
                if (i > 0)
                {
                    // Adjacent points must agree: the end feed of one segment equals the start
                    // feed of the next, and the lower value wins.
                    double m = Math.Min(pl[i - 1].Feed2,l.Feed);
                    pl[i - 1].Feed2 = l.Feed = m;
                }
            }

           
            // Forward
            acc *= 3600;
            // For each point, length is the segment ending at it. Its Feed is limited to what the
            // acceleration allows from its own Feed2 over that length. It is then capped by the
            // previous point's Feed2 and copied back there, so the joints stay equal.
            for (int i = pl.Count - 1; i >= 0; i--)
            {
                Point3DVec p = pl[i];
                double length = 0;
                if (i > 0)
                    length = new Arc3d(pl[i - 1].Position, pl[i - 1].ArcPos, pl[i].Position).Length;
                p.Feed = Math.Min(p.Feed, Math.Sqrt(p.Feed2 * p.Feed2 + 2 * acc * length));
                if (i > 0)
                {
                    p.Feed = Math.Min(p.Feed, pl[i - 1].Feed2);
                    pl[i - 1].Feed2 = p.Feed;
                }
            }
            // Backward
            for (int i = 0; i < pl.Count; i++)
            {
                // Here Feed2 is limited from the point's Feed over the same length, and the result
                // is pushed into the next point's Feed.
                Point3DVec p = pl[i];
                double length = 0;
                if (i > 0)
                    length = new Arc3d(pl[i - 1].Position, pl[i - 1].ArcPos, pl[i].Position).Length;
                p.Feed2 = Math.Min(p.Feed2, Math.Sqrt(p.Feed * p.Feed + 2 * acc * length));
                if (i < pl.Count - 1)
                {
                    p.Feed2 = Math.Min(p.Feed2, pl[i + 1].Feed);
                    pl[i + 1].Feed = p.Feed2;
                }
            }            
        }


        /// <summary>
        /// Finds where the jet must switch off so that it happens delay seconds before the end of
        /// the cut, and returns that point in abrasiveOffNode. The returned list is new but holds
        /// the same point objects. When a point is inserted, the point before it gets a new Feed2
        /// and possibly a new arc point.
        /// </summary>
        private List<Point3DVec> ExperimentalPrematureAbrasiveSplit(double delay, List<Point3DVec> cutpol, out Point3DVec abrasiveOffNode)
        {
            abrasiveOffNode = null;
            // Delays under 0.01 s mark the last point as the switch-off node and leave the path
            // unchanged.
            if (delay < 0.01)
            {
                abrasiveOffNode = cutpol[cutpol.Count - 1];
                return cutpol;
            }
            // Total cut time in seconds: each segment's length divided by its mean feed per
            // second.
            double total = 0;
            for (int i = 0; i < cutpol.Count - 1; i++)
            {
                Arc3d pol1 = new Arc3d(cutpol[i].Position, cutpol[i].ArcPos, cutpol[i + 1].Position);
                double speed = (cutpol[i].Feed + cutpol[i].Feed2) * 0.5;
                speed /= 60;
                double time1 = pol1.Length / speed;
                total += time1;
            }
            // The switch-off point lies "delay" seconds before the end. If the whole cut is
            // shorter than that (plus 0.01 s), there is no switch-off node.
            double timeleft = total - delay;
            if (timeleft < 0.01)
            {
                abrasiveOffNode = null;
                return cutpol;
            }
            List<Point3DVec> res = new List<Point3DVec>();
            double cur_time = 0;
            // In the second walk the points are copied over while the elapsed time is tracked
            // until the segment containing timeleft is found. Example: 10 s in total with a delay
            // of 3 s gives timeleft 7, and a segment running from 6 s to 8 s is split at parameter
            // 0.5.
            for (int i = 0; i < cutpol.Count - 1; i++)
            {
                res.Add(cutpol[i]);
                if (abrasiveOffNode == null)
                {
                    Arc3d pol1 = new Arc3d(cutpol[i].Position, cutpol[i].ArcPos, cutpol[i + 1].Position);
                    double speed = (cutpol[i].Feed + cutpol[i].Feed2) * 0.5;
                    speed /= 60;
                    double time1 = pol1.Length / speed;
                    if (cur_time + time1 >= timeleft && abrasiveOffNode == null)
                    {
                        // The time along the segment is mapped linearly to the curve parameter.
                        // This assumes a constant average speed on that segment.
                        double par = Calc.Map(timeleft, cur_time, cur_time + time1, 0, 1);
                        Arc3d pol2, pol1split;
                        pol1.Split(par, out pol1split, out pol2);

                        // Stages 0.01
                        if (pol1split.Length > 0.01 && pol2.Length > 0.01)
                        {
                            Vector3d dir2 = pol1.InterpolateVectors(cutpol[i].CutDir, cutpol[i + 1].CutDir, par, true, false);
                            double speed2 = Calc.Interpolate(cutpol[i].Feed, cutpol[i + 1].Feed, par);
                            // The new point gets a feed interpolated between the Feed values of
                            // the two end points, keeps the old Feed2 as its end feed and copies
                            // the quality.
                            Point3DVec p2 = new Point3DVec(pol1split.EndPoint, dir2, speed2, cutpol[i].Feed2);
                            p2.Q = cutpol[i].Q;

                            // The point before the split ends at the interpolated feed, so the
                            // feed stays continuous across the new point.
                            res[res.Count - 1].Feed2 = speed2;

                            if (!pol1split.Linear)
                            {
                                res[res.Count - 1].ArcPos = pol1split.MidPoint;
                                p2.ArcPos = pol2.MidPoint;
                            }
                            res.Add(p2);

                            abrasiveOffNode = p2;
                        }
                        else if (pol1split.Length < pol2.Length)
                        {
                            // When either part would be 0.01 or shorter, no point is inserted and
                            // the nearer existing end becomes the switch-off node.
                            abrasiveOffNode = cutpol[i];
                        }
                        else
                        {
                            abrasiveOffNode = cutpol[i + 1];
                        }
                    }
                    cur_time += time1;
                }
            }
            // The last point is always appended, so the result holds the input points plus at most
            // one new point.
            Point3DVec pl = cutpol[cutpol.Count - 1];
            res.Add(pl);
            return res;
        }


        /// <summary>
        /// Moves each point along its cut vector by a standoff distance. The distance is computed
        /// from the point's tilt in degrees, converted to radians, together with the machine's
        /// start angle, maximum tilt and standoff distance.
        /// </summary>
        private void ModifyForTiltedStandoff(List<Point3DVec> abrpoints)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            foreach (var p in abrpoints)
            {
                double tilt = p.Tilt();
                double d = Calc.GetStandoffDist(mac.StandoffStartAngle * (Math.PI / 180), mac.HeadMaxTilt * (Math.PI / 180), mac.StandoffDistance, tilt * (Math.PI / 180));
                Vector3d offs = new Vector3d(p.CutDir);
                offs.Length = d;
                p.Position = p.Position + offs;
            }
        }

        /// <summary>
        /// Replaces every cut vector with the reversed fixed vector and keeps each length. It does
        /// nothing while TAC or LAG remain in effect after the same gating as in Calculate, or when
        /// a tube is cut with SixAxisToCenter.
        /// </summary>
        private void HandleFixedVector(List<Point3DVec> abrpoints, Machine2 mac, ProcessSettings procSet, Vector3d fv)
        {
            bool useTAC = procSet.ApplyTAC;
            bool useLAG = procSet.ApplyLAG;
            if (!TACOn)
                useTAC = false;
            if (!LAGOn)
                useLAG = false;
            if (IsFixedSpeed() || this.Marking)
            {
                useLAG = false;
                useTAC = false;
            }
            if (mac.Type != MachineType.AWJ || mac.HeadType == HeadType.None)
            {
                useLAG = false;
                useTAC = false;
            }

            if (fv != null)
            {
                if (this.TubeAxis == null || !SixAxisToCenter)
                {
                    if (!useTAC && !useLAG)
                    {
                        foreach (Point3DVec point in abrpoints)
                        {
                            double len = point.CutDir.Length;
                            point.CutDir = new Vector3d(-fv);
                            point.CutDir.Length = len;
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Writes one text line for each segment and one for its cut vector to fname, both built by
        /// Calc.BosseSeg with color col.
        /// </summary>
        private void ToBosseFile(List<Point3DVec> sr, string fname, int col)
        {
            StringBuilder lispfile = new StringBuilder();
            for (int i = 1; i < sr.Count; i++)
            {
                Arc3d cutting = new Arc3d(sr[i - 1].Position, sr[i - 1].ArcPos, sr[i].Position);
                Arc3d cvector = new Arc3d(sr[i - 1].Position, sr[i - 1].Position - sr[i - 1].CutDir);
                lispfile.AppendLine(Calc.BosseSeg(cutting, col, 2.0));
                lispfile.AppendLine(Calc.BosseSeg(cvector, col, 1.0));
            }
            File.WriteAllText(fname, lispfile.ToString());
        }
        /// <summary>
        /// Adds the path to the drawing as seen in the YZ plane, with y as the horizontal and z as
        /// the vertical coordinate. Segments with an arc point become 3-point arcs and the others
        /// become lines.
        /// </summary>
        private void PlotYZPlane(List<Point3DVec> abrpoints, int col = CadColor.Yellow)
        {
            Poly2d np = new Poly2d();
            for (int i = 1; i < abrpoints.Count; i++)
            {
                Point3d p0 = abrpoints[i - 1].Position;
                Point3d p1 = abrpoints[i].Position;
                if (abrpoints[i - 1].ArcPos != null)
                {
                    Point3d a0 = abrpoints[i - 1].ArcPos;
                    Arc2d arc1 = Arc2d.Create3p(new Point2d(p0.y, p0.z), new Point2d(a0.y, a0.z), new Point2d(p1.y, p1.z));
                    np.Add(arc1);
                }
                else
                    np.Add(new Line2d(p0.y, p0.z, p1.y, p1.z));
            }
            CadAPI.AddPoly(np, col);
        }
        /// <summary>
        /// Same as PlotYZPlane, but in the XZ plane.
        /// </summary>
        private void PlotXZPlane(List<Point3DVec> abrpoints, int col = CadColor.Yellow)
        {
            Poly2d np = new Poly2d();
            for (int i = 1; i < abrpoints.Count; i++)
            {
                Point3d p0 = abrpoints[i - 1].Position;
                Point3d p1 = abrpoints[i].Position;
                if (abrpoints[i - 1].ArcPos != null)
                {
                    Point3d a0 = abrpoints[i - 1].ArcPos;
                    Arc2d arc1 = Arc2d.Create3p(new Point2d(p0.x, p0.z), new Point2d(a0.x, a0.z), new Point2d(p1.x, p1.z));
                    np.Add(arc1);
                }
                else
                    np.Add(new Line2d(p0.x, p0.z, p1.x, p1.z));
            }
            CadAPI.AddPoly(np, col);
        }

        /// <summary>
        /// Shows a message for each joint where a point's end feed differs from the next point's
        /// start feed.
        /// </summary>
        private void CheckFeeds(List<Point3DVec> pts, string info)
        {
            for (int i = 1; i < pts.Count; i++)
            {
                if (!Calc.Equals(pts[i - 1].Feed2, pts[i].Feed))
                    MessageBox.Show(MapMessages.Message150293 + info);
            }
        }

        /// <summary>
        /// Writes each point as six values with 6 decimals, position then cut vector, separated by
        /// Message2, to the file named by Message196.
        /// </summary>
        private void SaveAB5XFile(List<Point3DVec> abrpoints)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Point3DVec p in abrpoints)
            {
                string x = Format.RealToString(p.Position.x, 6, false);
                string y = Format.RealToString(p.Position.y, 6, false);
                string z = Format.RealToString(p.Position.z, 6, false);
                string ii = Format.RealToString(p.CutDir.x, 6, false);
                string jj = Format.RealToString(p.CutDir.y, 6, false);
                string kk = Format.RealToString(p.CutDir.z, 6, false);
                sb.AppendLine(x + MapMessages.Message2 + y + MapMessages.Message2 + z + MapMessages.Message2 +
                    ii + MapMessages.Message2 + jj + MapMessages.Message2 + kk);
            }
            File.WriteAllText(MapMessages.Message196, sb.ToString());
        }

        /// <summary>
        /// TAC is used only when the operation and the process settings both ask for it, the speed
        /// is not fixed and the machine is an AWJ machine with a head.
        /// </summary>
        private bool UseTac(bool applyTAC, Machine2 mac)
        {
            if (!this.TACOn)
                return false;
            if (!applyTAC)
                return false;
            if (IsFixedSpeed()) 
                return false;
            if (mac.Type != MachineType.AWJ || mac.HeadType == HeadType.None)
                return false;
            return true;
        }

        /// <summary>
        /// Lays the tool directions out along X, each node at the running 3D distance from the
        /// first. The plane-angle routine in PrepCut then works on directions alone and fills one
        /// angle per point. Example: points 2 and 3 units apart give nodes at x 0, 2 and 5.
        /// </summary>
        private void FixCAxisTiltsFor3d(ref Vector3d cutonToolDir, ref double cutonPlaneAngle, List<double> planeAngles, List<Point3DVec> vecs, double limitDegrees)
        {
            PartPoly pp = new PartPoly();
            for (int i = 0; i < vecs.Count; i++)
            {
                if (i == 0)
                {
                    PartPoint p = new PartPoint(0, 0, 0);
                    p.ToolDir = -vecs[i].CutDir;
                    pp.AddRaw(p);
                }
                else
                {
                    double d = vecs[i - 1].Position.Distance(vecs[i].Position);
                    PartPoint p = new PartPoint(pp[pp.NodeCount - 1].X + d, 0, 0);
                    p.ToolDir = -vecs[i].CutDir;
                    pp.AddRaw(p);
                }
            }
            PrepCut.FixCAxisTilts(ref cutonToolDir, ref cutonPlaneAngle, pp, planeAngles, limitDegrees);


            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // In the newer format, vectors tilted no more than limitDegrees become exactly
            // vertical with their length kept. This happens after the plane angles have been
            // computed.
            if (mac.UseDORROTRA2LSP)
            {
                foreach (Point3DVec p in vecs)
                {
                    if (p.Tilt()<=limitDegrees)
                    {
                        double l = p.CutDir.Length;
                        p.CutDir = new Vector3d(0, 0, 1);
                        p.CutDir.Length = l;
                    }
                }
            }
        }

        /// <summary>
        /// Writes every segment of the path. Segments longer than the output resolution become line
        /// or arc moves with feeds, turn angle, tool direction, plane angle and head angles.
        /// Shorter ones become head-only moves or are skipped. Quality changes, head rewinds and
        /// the abrasive and water switch-off commands are written between the moves.
        /// </summary>
        private void WriteCutting(List<Point3DVec> abrpoints, StringWriter sw, int indent, Machine2 mac, double[] segmentLengths, Poly2d cutting2d, List<double> planeAngles, ref double pntx, ref double pnty, ref double pntz, ref double pntC,
            out Vector3d prevToolDir, out Arc2d lastArc, List<AB5XVEC> abvecs, PrepCut3d.Point3DVec abroffnode, PrepCut3d.Point3DVec wateroffnode)
        {
            lastArc = null;
            prevToolDir = -abrpoints[0].CutDir;

            Vector3d toolDir;
            double prevC = abrpoints[0].C;
            Point3d pp = abrpoints[0].Position;

            double distance = 0;
            double curTime = 0;
            double totalTime = 0;
            double overshoot = 0;

            // This is the same resolution as in the clamping step: one unit of the last output
            // decimal, divided by 25.4 for non-metric drawings.
            double mindist = Math.Pow(0.1, mac.DecimalsMovement) * 1.0001;
            if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric)
                mindist /= 25.4;


            int curQ = 0;
            if (abrpoints.Count > 0)
                curQ = (int)abrpoints[0].Q;
            for (int i = 1; i < abrpoints.Count; i++)
            {
                // Switch-off commands are matched by object identity and written before the
                // segment that starts at that point.
                if (abrpoints[i - 1] == abroffnode)
                {
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4056, 3);
                }
                if (abrpoints[i - 1] == wateroffnode)
                {
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4056, 4);
                }

                double segmentLen = segmentLengths[i - 1];
                distance += segmentLen;

                Point3DVec p = abrpoints[i];
                // toolDir is the reversed cut vector at the segment's end point.
                toolDir = GetToolVector(i, abrpoints);
                lastArc = cutting2d.Arc(i - 1);
                double x = Math.Abs(pp.x - abrpoints[i].Position.x);
                double y = Math.Abs(pp.y - abrpoints[i].Position.y);
                double z = Math.Abs(pp.z - abrpoints[i].Position.z);
                // Segments shorter than the output resolution become pure head moves. These are
                // only written when the tool direction or C changes.
                if (x <= mindist && y <= mindist && z <= mindist)
                {
                    double ta = prevToolDir.Angle(toolDir);

                    // The single '|' evaluates both sides. ChangeA holds whether C differs.
                    bool ChangeA = !Calc.Equals(prevC, p.C);
                    if (!Calc.IsZero(ta, 0.0001) | ChangeA)
                    {
                        if (ChangeA)
                        {
                            // The head-move time is segment length over feed, in the time unit of
                            // the feed.
                            double tt2 = segmentLen / abrpoints[i].Feed;
                            totalTime += tt2;

                            if (mac.UseDORROTRA2LSP)
                            {
                                if (abvecs != null)
                                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                    toolDir, tt2, new Vector3d(abvecs[i].Major, abvecs[i].Minor, p.C), abrpoints[i].Feed, segmentLen);
                                else
                                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                     toolDir, tt2, p.C, abrpoints[i].Feed, segmentLen);
                            }
                            else
                            {
                                if (abvecs != null)
                                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                    toolDir, tt2, planeAngles[i], new Vector3d(abvecs[i].Major, abvecs[i].Minor, p.C), abrpoints[i].Feed, segmentLen, (this.Marking) ? 4 : 0);
                                else
                                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                    toolDir, tt2, planeAngles[i], p.C, abrpoints[i].Feed, segmentLen, (this.Marking) ? 4 : 0);
                            }
                            prevToolDir = toolDir;
                            prevC = p.C;
                            overshoot = 0;
                        }
                        else
                        {
                            // Skipped tiny moves pile up in overshoot until a head move is written
                            // or a real segment follows.
                            overshoot += segmentLengths[i - 1];
                            // len is the distance between the tips of the previous and the new
                            // tool vectors placed at this point. Moves no longer than
                            // MinLineLength are not written, and the previous direction is kept
                            // for the next comparison.
                            double len = (p.Position + prevToolDir).Distance(p.Position + toolDir);
                            if (len > mac.MinLineLength)
                            {
                                // A pure tilt move is timed at half the feed over the distance of
                                // the vector tips.
                                double tt3 = len / abrpoints[i].Feed * 0.5;
                                totalTime += tt3;

                                if (mac.UseDORROTRA2LSP)
                                {
                                    if (abvecs != null)
                                        ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                        toolDir, tt3, new Vector3d(abvecs[i].Major, abvecs[i].Minor, p.C), abrpoints[i].Feed, 0);
                                    else
                                        ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                         toolDir, tt3, p.C, abrpoints[i].Feed, 0);
                                }
                                else
                                {
                                    if (abvecs != null)
                                        ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                        toolDir, tt3, planeAngles[i], new Vector3d(abvecs[i].Major, abvecs[i].Minor, p.C), abrpoints[i].Feed, 0, (this.Marking) ? 4 : 0);
                                    else
                                        ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4057,
                                        toolDir, tt3, planeAngles[i], p.C, abrpoints[i].Feed, 0, (this.Marking) ? 4 : 0);
                                }
                                prevToolDir = toolDir;
                                prevC = p.C;
                            }
                        }
                    }
                }
                else
                {
                    double t = segmentLen / abrpoints[i].Feed;
                    totalTime += t;

                    // next is the 2D segment after this one and gives the turn angle at the end of
                    // this move.
                    Arc2d next = (i < (abrpoints.Count)) ? cutting2d.Arc(i) : lastArc;
                    pntx = lastArc.End.X;
                    pnty = lastArc.End.Y;
                    pntz = p.Position.Z;
                    pntC = p.C;
                    pp = new Point3d(pntx, pnty, pntz);

                    Arc2d workArc = new Arc2d(lastArc);
                    // The arc end is moved only when the output position differs from it.
                    if (pntx != lastArc.X1 || pnty != lastArc.Y1)
                        workArc.SetEnd(new Point2d(pntx, pnty));

                    // Flag 4 marks marking moves.
                    int cflags = 0;
                    if (this.Marking)
                        cflags |= 4;
                    distance += segmentLengths[i - 1];
                    overshoot = 0;


                    // Quality is taken from the segment start, and a change command is written
                    // only when it differs from the current value.
                    int qq = (int)abrpoints[i - 1].Q;
                    if (qq != curQ)
                    {
                        curQ = qq;
                        ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4059, curQ);
                    }

                    // The head angles go with the move when they exist. Otherwise only C is
                    // passed.
                    if (abvecs != null)
                    {

                        CommandProcess2.WriteArcOrLine(sw, workArc, pntz, 0, 0, indent,
                            abrpoints[i - 1].Feed, abrpoints[i - 1].Feed2, cflags,
                            PrepCut.TurnAngle(lastArc, next), toolDir,
                            planeAngles[i], false, new Vector3d(abvecs[i].Major, abvecs[i].Minor, pntC), segmentLengths[i - 1]);
                    }
                    else
                    {
                        CommandProcess2.WriteArcOrLine(sw, workArc, pntz, 0, 0, indent,
                            abrpoints[i - 1].Feed, abrpoints[i - 1].Feed2, cflags,
                            PrepCut.TurnAngle(lastArc, next), toolDir,
                            planeAngles[i], false, pntC, segmentLengths[i - 1]);
                    }

                    curTime += segmentLengths[i - 1] / abrpoints[i - 1].Feed;
                    prevToolDir = toolDir;
                    prevC = p.C;
                }

                // A rewind is written after the move whenever the head-angle calculation marked
                // this point.
                if (abvecs != null && abvecs[i].Rewind)
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4060,
                        new Vector3d(abvecs[i].RewindMajor, abvecs[i].RewindMinor, p.C));

            }
            // A switch-off node at the very last point is written after the final move.
            if (abrpoints[abrpoints.Count-1]==abroffnode)
            {
                ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4056, 3);
            }
            if (abrpoints[abrpoints.Count-1]==wateroffnode)
            {
                ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4056, 4);
            }

        }

        /// <summary>
        /// Turns each segment into a 2D line or 3-point arc in XY. The result has one entry fewer
        /// than there are points.
        /// </summary>
        public Poly2d ProjectCuttingTo2d(List<Point3DVec> flat, Machine2 mac)
        {
            Poly2d poly = new Poly2d();
           
            for (int i = 0; i < flat.Count - 1; i++)
            {
                Arc2d arc;
                if (flat[i].ArcPos == null)
                {
                    arc = new Arc2d(flat[i].Position.X, flat[i].Position.Y,
                        flat[i + 1].Position.X, flat[i + 1].Position.Y, 0);
                }
                else
                {
                    arc = Arc2d.Create3p(new Point2d(flat[i].Position.X, flat[i].Position.Y),
                                                                 new Point2d(flat[i].ArcPos.X, flat[i].ArcPos.Y),
                                                                 new Point2d(flat[i + 1].Position.X, flat[i + 1].Position.Y));
                    
                    // Arcs above the machine's maximum radius are output as straight lines.
                    if (arc.Bulge != 0 && arc.Radius > mac.MaxRadius)
                        arc.Bulge = 0;
                }
                poly.Add(arc);
            }
            return poly;
        }

        /// <summary>
        /// Tool direction at a point: a reversed copy of its cut vector, so the point itself is not
        /// changed.
        /// </summary>
        private Vector3d GetToolVector(int index, List<Point3DVec> pts)
        {
            return -new Vector3d(pts[index].CutDir);
        }


        /// <summary>
        /// Keeps only the z part of each cut vector, including both lead vectors, and restores the
        /// original length, so every vector points straight along Z.
        /// </summary>
        private static void SupressTilting(List<Point3DVec> abrpoints, PrepCut4Lead lead)
        {
            double l = lead.Leadin.CutDir.Length;
            lead.Leadin.CutDir.x = 0;
            lead.Leadin.CutDir.y = 0;
            lead.Leadin.CutDir.Length = l;
            l = lead.Leadout.CutDir.Length;
            lead.Leadout.CutDir.x = 0;
            lead.Leadout.CutDir.y = 0;
            lead.Leadout.CutDir.Length = l;

            foreach (Point3DVec p in abrpoints)
            {
                l = p.CutDir.Length;
                p.CutDir.x = 0;
                p.CutDir.y = 0;
                p.CutDir.Length = l;
            }
        }





        /// <summary>
        /// Rotates the points and leads around the tube axis and assigns C values. Without six-axis
        /// all of them use SixAxisRot. With six-axis each one is turned by its own angle from
        /// CalcTubeRot plus a tilt correction, in the order lead-in, points, lead-out, because
        /// CalcCRot carries the rotation from one call to the next.
        /// </summary>
        private void ModifyForTube(List<Point3DVec> abrpoints,Machine2 mac, ProcessSettings procSet, PrepCut4Lead lead)
        {
            if (!this.SixAxis)
            {
               // Without six-axis mode the whole cut is turned by one fixed angle and every point
               // gets the same C value.
               Matrix3d mx = Matrix3d.Rotate(TubeAxis.Start, TubeAxis.DirectionNormalized, SixAxisRot);
               lead.Transform(mx);
               // C for the fixed rotation is computed once and copied to every point and to the
               // lead-out.
               lead.Leadin.C = CalcCRot(SixAxisRot, procSet);
                foreach (Point3DVec vec in abrpoints)
                {
                    vec.Transform(mx);
                    vec.C = lead.Leadin.C;
                }
                lead.Leadout.C = lead.Leadin.C;
                return;
            }
            else
            {
                // In six-axis mode the lead-in takes the first cut direction before rotating, so
                // its tilt correction matches the first cut point.
                lead.Leadin.CutDir = new Vector3d(abrpoints[0].CutDir);
                {
                    // The lead-in angle comes from its position and the first cut vector. The
                    // lead-in is then turned about the axis and gets its own C.
                    double a1 = PrepCut3d.CalcTubeRot(this.TubeAxis, lead.Leadin.Position);
                    a1 += PrepCut3d.ModifyAxisTilt(TubeAxis.Start, TubeAxis.Direction, mac.HeadMaxTilt, lead.Leadin.CutDir, a1, SixAxisMinimizeTilt);

                    lead.Leadin.Transform(Matrix3d.Rotate(TubeAxis.Start, TubeAxis.DirectionNormalized, a1));
                    lead.Leadin.C = CalcCRot(a1, procSet);
                }
                // The lead-out takes the last cut vector before the points are rotated, so its
                // tilt correction matches the last point.
                lead.Leadout.CutDir = new Vector3d(abrpoints[abrpoints.Count - 1].CutDir);
                for (int i = 0; i < abrpoints.Count; i++)
                {
                    Point3DVec p = abrpoints[i];
                    double a1 = PrepCut3d.CalcTubeRot(TubeAxis, p.Position);
                    a1 += PrepCut3d.ModifyAxisTilt(TubeAxis.Start, TubeAxis.Direction, mac.HeadMaxTilt, p.CutDir, a1, SixAxisMinimizeTilt);

                    // C must be calculated before the point is rotated, because CalcCRot updates
                    // the running tube rotation that the next point starts from.
                    p.C = CalcCRot(a1, procSet);
                    Matrix3d mtx = Matrix3d.Rotate(TubeAxis.Start, TubeAxis.DirectionNormalized, a1);
                    p.Transform(mtx);
                }
                {
                    double lo = PrepCut3d.CalcTubeRot(TubeAxis, lead.Leadout.Position);
                    lo += PrepCut3d.ModifyAxisTilt(TubeAxis.Start, TubeAxis.Direction, mac.HeadMaxTilt, lead.Leadout.CutDir, lo, SixAxisMinimizeTilt);

                    lead.Leadout.Transform(Matrix3d.Rotate(TubeAxis.Start, TubeAxis.DirectionNormalized, lo));
                    lead.Leadout.C = CalcCRot(lo, procSet);
                }
            }
        }
        
        private double CalcCRot(double rot, ProcessSettings procSet)
        {
            // The C axis moves by the shorter of the two directions from the current tube
            // rotation. A difference over a full turn is treated as 0. Example: from 0.1 to 6.2
            // rad, clockwise and counter-clockwise differ by 6.1 and about 0.18, so the rotation
            // becomes about -0.08 rather than 6.2.
            double clockw = Calc.AngularDifferance(procSet.TubeRotation, rot, Direction.CW);
            double ctclw = Calc.AngularDifferance(procSet.TubeRotation, rot, Direction.CCW);
            if (clockw > 6.28318530718) clockw = 0;
            if (ctclw > 6.28318530718) ctclw = 0;
            if (clockw < ctclw)
                procSet.TubeRotation += clockw;
            else procSet.TubeRotation -= ctclw;
            // The tube rotation in the process settings accumulates across calls. The order in
            // which points are processed therefore decides every later C value.
            return procSet.TubeRotation;
        }

        private static double[] CalcSegmentLenghts(List<Point3DVec> abrpoints)
        {
            // There is one length per segment, so the array holds one entry fewer than the points.
            // An empty point list would throw here.
            double[] segmentLengths = new double[abrpoints.Count - 1];
            for (int i = 1; i < abrpoints.Count; i++)
            {
                if (abrpoints[i - 1].ArcPos != null)
                {
                    Arc3d pieceArc = new Arc3d(abrpoints[i - 1].Position, abrpoints[i - 1].ArcPos, abrpoints[i].Position);
                    segmentLengths[i - 1] = pieceArc.Length;
                }
                else
                    segmentLengths[i - 1] = abrpoints[i - 1].Position.Distance(abrpoints[i].Position);
            }
            return segmentLengths;
        }

        /// <summary>
        /// Refreshes the feed and z range fields from the points and returns the summed straight
        /// distance between consecutive points. Arc points are not used for the length.
        /// </summary>
        private double CalcMinMaxLength(List<Point3DVec> abrpoints)
        {
            MaxFeed = 0;
            MinFeed = Double.MaxValue;
            MaxZ = double.MinValue;
            MinZ = double.MaxValue;
            foreach (Point3DVec vec in abrpoints)
            {
                if (vec.Feed > MaxFeed)
                    MaxFeed = vec.Feed;
                if (vec.Feed < MinFeed)
                    MinFeed = vec.Feed;
                if (vec.Feed2 > MaxFeed)
                    MaxFeed = vec.Feed2;
                if (vec.Feed2 < MinFeed)
                    MinFeed = vec.Feed2;

                if (vec.Position.z < MinZ)
                    MinZ = vec.Position.z;
                if (vec.Position.z > MaxZ)
                    MaxZ = vec.Position.z;
            }
            // This sum is the total straight-line path length, returned as MinMaxLength.
            double maxSlope = 0;
            for (int i = 0; i < abrpoints.Count - 1; i++)
                maxSlope += abrpoints[i].Position.Distance(abrpoints[i + 1].Position);
            return maxSlope;
        }

        /// <summary>
        /// Writes every rapid node as a positioning move. Head angles are only attached from
        /// maxzIndex on. Nodes with a stored direction get angles solved from it, each using the
        /// angles of the node after it as a start. Active RapidInfo tags add a stop after their
        /// node.
        /// </summary>
        private void WriteRapid(StringWriter sw, int indent, Poly3d rapid, bool hascutting, Vector3d abc, string refpos, bool nexttilted, int? cutonflags = null)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            int maxzIndex = rapid.NodeCount - 2;
            int headChangeIndex = rapid.NodeCount - 2;
            // maxzIndex starts at the second-to-last node and moves to the highest node. Head
            // angles are only sent from that node on, and never before a node that requests a head
            // direction.
            for (int i = 0; i < rapid.NodeCount; i++)
            {
                Point3d p = rapid[i];
                if (p.Z > rapid[maxzIndex].z)
                    maxzIndex = i;
                if (p.Tag != null && ((RapidInfo)p.Tag).Direction != null)
                    headChangeIndex = i;
            }
            // The head change must come before the highest point. Otherwise the angles from the
            // cut start would already be active while the head is still turning.
            if (headChangeIndex >= maxzIndex)
                maxzIndex = headChangeIndex + 1;
            // Nodes before maxzIndex get null angles, and nodes from it on get the cut-on angles
            // abc.
            List<Vector3d> vecs = new List<Vector3d>();
            for (int i = 0; i < rapid.NodeCount; i++)
                if (i >= maxzIndex)
                    vecs.Add(abc);
                else vecs.Add(null);

            // a0 and b0 start at the cut-on angles and are carried backwards as the hint for each
            // solved direction. With abc null they start at 0.
            double a0 = 0;
            double b0 = 0;
            if (abc != null)
            {
                a0 = abc.x;
                b0 = abc.y;
            }
                
            Set<int> adjustedHeadMoves = new Set<int>();
            // Walked backwards so that each head-direction node is solved starting from the angles
            // of the node after it, ending at the cut-on angles.
            for (int i = rapid.NodeCount - 1; i >= 0; i--)
            {
                Point3d point = rapid[i];
                if (point.Tag != null)
                {
                    RapidInfo ri = (RapidInfo)point.Tag;
                    if (ri.Direction != null)
                    {
                        Vector3d newAngles = HeadAdjustForm.ABCNew(mac.GetHeadDefinition(), mac.HeadPos, ri.Direction, a0, b0);
                        if (newAngles != null)
                        {
                            adjustedHeadMoves.Add(i);
                            vecs[i] = newAngles;
                        }
                    }
                    if (vecs[i] != null)
                    {
                        a0 = vecs[i].x;
                        b0 = vecs[i].y;
                    }
                }
            }

            for (int point = 0; point < rapid.NodeCount; point++)
            {
                Point3d p3 = rapid[point];
                // The older format marks the highest node with safety type 2 and every other node
                // with 1.
                int safetype = point == maxzIndex ? 2 : 1;

                if (mac.UseDORROTRA2LSP)
                {
                    int? flags = cutonflags;
                    if (adjustedHeadMoves.Contains(point))
                    {
                        if (flags == null)
                            flags = 0;
                        // The 0x100 bit marks rapid nodes whose head angles were solved from a
                        // direction.
                        flags |= 0x100;
                    }
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4009, true,
                        new Point3d(p3.X, p3.Y, p3.Z), null, 4, vecs[point], nexttilted, flags);
                    // The reference-position text follows the last rapid node and is only written
                    // when it differs from the default.
                    if (refpos != MapMessages.Message50 && point == rapid.NodeCount - 1)
                        sw.WriteLine(refpos);
                }
                else
                    ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4009, true,
                        p3.X, p3.Y, p3.Z, null, safetype, Marking);

                if (p3.Tag != null)
                {
                    RapidInfo ri = (RapidInfo)p3.Tag;
                    if (ri != null && ri.Active)
                    {
                        if (mac.UseDORROTRA2LSP)
                            ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4010,
                                7, ri.Conditional, ri.Name);
                        else ProcessForm2.WriteCommand(sw, indent, MapMessages.Message4011,
                            p3.x, p3.y, p3.z, ri.Name, ri.Conditional);
                    }
                }
            }
            // The single '&' evaluates both sides. After a rapid that comes before real cutting,
            // the older format gets two fixed lines.
            if (!mac.UseDORROTRA2LSP & hascutting)
            {
                sw.WriteLine(MapMessages.Message4061);
                sw.WriteLine(MapMessages.Message4062);
            }
        }

        /// <summary>
        /// Builds the cut paths from Data5X. TAC, VOC and LAG are gated by the operation switches,
        /// fixed speed, machine type and tube settings. The data is offset and split at joints.
        /// Each piece is arc-fitted, optionally VOC-planned and offset again, given engagement and
        /// feeds, speed-up joints and the fixed vector. Lead arcs and lead positions come last.
        /// </summary>
        public List<List<Point3DVec>> Calculate(bool apply_tac, bool apply_voc, bool apply_lag, bool debug, double macradius, bool flin = false, bool forcefixedspeed = false)
        {
            List<List<Point3DVec>> result = new List<List<Point3DVec>>();
            if (Data5X == null || Data5X.lines.Count <= 0)
                return null;

            // The stock is taken from the part on every call, so Part must be set.
            Data5X.stock = this.Part.Bev5XStock;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            if (!TACOn)
                apply_tac = false;
            if (!VOCOn)
                apply_voc = false;
            if (!LAGOn)
                apply_lag = false;


            // MAC Accuracy
            double macAccuracy = mac.VectorizingAcc;
            if (this.FlattenAcc > 0)
                macAccuracy = this.FlattenAcc;
            // The accuracy is capped at 0.01 and then slightly increased, by an amount that scales
            // with it: 0.00005 becomes 0.000051, 0.0005 becomes 0.00051, 0.005 becomes 0.0051.
            macAccuracy = Math.Min(macAccuracy, 0.01);

            if (macAccuracy < 0.0001)
                macAccuracy += 0.000001;
            else if (macAccuracy < 0.001)
                macAccuracy += 0.00001;
            else macAccuracy += 0.0001;

            // A ToolDiameter below 0 means the radius comes from the caller. DeltaKerf then adds
            // half its value, and no compensation sets the radius to 0.
            double toolRadius = ToolDiameter < 0 ? macradius : ToolDiameter * 0.5;
            toolRadius += DeltaKerf * 0.5;
            if (Compensation == Compensation.Off)
                toolRadius = 0;

            // For tubes on machines set for no six-axis speed optimization, TAC, VOC and LAG are
            // all turned off and feed planning is told not to optimize.
            bool noSpeedOpt = this.TubeAxis != null && mac.SixAxisNoSpeedOpt;

            // Machine OFFSET

            List<Point3DVec> orgData = Data5X.ToPoints();
            bool loops = Data5X.Loops;
            // VOC changes the offset per point, which cannot be combined with tool-path loops.
            if (loops)
                apply_voc = false; // Turn off VOC for toolpath loops

            bool fixedspeed = false;
            // Forced fixed speed, IsFixedSpeed or marking switch to fixed feeds and turn off all
            // three corrections.
            if(forcefixedspeed || IsFixedSpeed() || Marking)
            {
                fixedspeed = true;
                apply_voc = false;
                apply_lag = false;
                apply_tac = false;
            }

            if (mac.Type != MachineType.AWJ || mac.HeadType == HeadType.None)
            {
                apply_voc = false;
                apply_lag = false;
                apply_tac = false;
            }
            if (noSpeedOpt)
            {
                apply_voc = false;
                apply_lag = false;
                apply_tac = false;
            }

            // Without VOC the offset runs once on the raw lines. With VOC it runs per sub-path
            // after feed planning, in the VOC branch below.
            if (!apply_voc)
            {
                try
                {
                    // If the offset throws, the error is dropped and orgData keeps the raw points
                    // from ToPoints, without engagement.
                    orgData = Offset(Data5X.lines, toolRadius, this.Compensation, loops);
                    foreach (var p in orgData)
                        Data5X.SetEngagement(p);
                }
                catch
                {
                }
            }

            // Microjoint splitting
            List<List<Point3DVec>> splitlines = SplitOnOff(orgData, toolRadius);

            // Arc Fit
            for (int i = 0; i < splitlines.Count; i++)
            {
                // Controllers with angle interpolation use Execute2 with the accuracy only, and
                // others use Execute with 370 degrees and 0.1. Every fitted point is marked
                // TacPos.
                if (mac.ControllerAngleInterpolation)
                    splitlines[i] = ArcFit3d.Execute2(splitlines[i], macAccuracy);
                else
                    splitlines[i] = ArcFit3d.Execute(splitlines[i], macAccuracy, 370 * (Math.PI / 180), 0.1);
                foreach (Point3DVec v in splitlines[i])
                    v.TacPos = true;
            }

            for (int i = 0; i < splitlines.Count; i++)
            {
                List<Point3DVec> lines = splitlines[i];
                if (apply_voc)
                {
                    // VOC first plans feeds on the fitted piece, then flattens it, offsets it with
                    // per-point VOC changes and fits arcs again with 0.01 more tolerance.
                    lines = FormulaLabForm.PlanFeeds3(
                        lines, this.Compensation, false, false,
                        false, true, 0.1,
                        0, null, Data5X.overcut,
                        macAccuracy * 1.5, false);
                    lines = Point3DVec.Flatten(lines, macAccuracy, false);
                    lines = Offset(lines, toolRadius, this.Compensation, apply_voc);
                    lines = ArcFit3d.Execute(lines, macAccuracy + 0.01, 370 * (Math.PI / 180), 0.1);
                }

                // Fixed vector
                Vector3d fixedVec = null;
                // fixedVec is the reversed FixedVector, except when a tube is cut with
                // SixAxisToCenter, where it stays null.
                if (FixedVector != null)
                    if (this.TubeAxis == null || !SixAxisToCenter)
                        fixedVec = new Vector3d(-FixedVector);

                // Fixed vector:
                if (!apply_tac && !apply_lag)
                {
                    // With TAC and LAG off, every cut vector is set to FixedVector with its length
                    // kept, before engagement and feed planning.
                    if (fixedVec != null)
                    {
                        foreach (Point3DVec point in lines)
                        {
                            double len = point.CutDir.Length;
                            point.CutDir = new Vector3d(-fixedVec);
                            point.CutDir.Length = len;
                        }
                    }
                }
                this.MaxEngagement = 0;
                this.MinEngagement = double.MaxValue;

                lines = Data5X.SplitAtExtraStandoffPositions(lines);
                for(int x=0;x<lines.Count;x++)
                {
                    var vec = lines[x];

                    // For arc segments the arc point is replaced by the engaged midpoint. The
                    // midpoint with an interpolated vector goes through SetPosEngagement, and its
                    // position becomes the new arc point.
                    if (vec.ArcPos != null && x < lines.Count - 1)
                    {
                        var a = new Arc3d(vec.Position, vec.ArcPos, lines[x + 1].Position);
                        var av = a.InterpolateVectors(vec.CutDir, lines[x + 1].CutDir, 0.5, true, true);
                        Point3DVec v = new Point3DVec(a.MidPoint, av, vec.Q);
                        Data5X.SetPosEngagement(v, toolRadius);

                        vec.ArcPos = v.Position;
                    }

                    // SetPosEngagement replaces the cut vector. The previous length is put back so
                    // only the direction follows the engagement.
                    double rembl = vec.CutDir.Length;
                    Data5X.SetPosEngagement(vec, toolRadius);
                    vec.CutDir.Length = rembl;
                    // The vectors are flipped for feed planning and flipped back after
                    // ApplySpeedMicrojoints. The two inversions must stay paired.
                    vec.CutDir = -vec.CutDir;

                    double eng = Math.Abs(vec.CutDir.Length);
                    MaxEngagement = Math.Max(MaxEngagement, eng);
                    MinEngagement = Math.Min(MinEngagement, eng);
                }
                // Together with the negation in the loop above, every vector has now been negated
                // twice. Feed planning therefore sees the vectors in the direction
                // SetPosEngagement left them.
                foreach (Point3DVec vec3 in lines)
                    vec3.CutDir = -vec3.CutDir;

                // Feedrate
                if (fixedspeed)
                    this.ApplyFixedSpeed(lines, Marking);
                else
                    lines = FormulaLabForm.PlanFeeds3(lines, this.Compensation, apply_tac, apply_voc, apply_lag, flin, 0.1, 0, fixedVec,
                        Data5X.overcut, macAccuracy * 1.5, noSpeedOpt);

                // Speed-up joints are inserted after feed planning so that their maximum feed is
                // not replanned.
                lines = ApplySpeedMicrojoints(lines, MicroJoints);

                // Invert cuttings
                foreach (Point3DVec vec2 in lines)
                    vec2.CutDir = -vec2.CutDir;

                // With TAC and LAG off, the vectors are set to the reversed FixedVector after the
                // inversion above, and their lengths are kept.
                if (!apply_tac && !apply_lag)
                {
                    if (fixedVec != null)
                    {
                        foreach (Point3DVec point in lines)
                        {
                            double len = point.CutDir.Length;
                            point.CutDir = new Vector3d(fixedVec);
                            point.CutDir.Length = len;
                        }
                    }
                }
                result.Add(lines);
            }
            if (this.LeadinArc != null)
            {
                if (result.Count > 0 && result[0].Count > 0)
                {
                    Arc3d orgar = new Arc3d(this.LeadinArc);
                    Vector3d moveTo = new Vector3d(orgar.EndPoint, result[0][0].Position);
                    orgar.Transform(Matrix3d.Translate(moveTo.x, moveTo.y,moveTo.z));

                    {
                        Point3DVec p1 = new Point3DVec(result[0][0]);
                        p1.UseLinearInterpolation = true;
                        p1.Feed2 = p1.Feed;
                        // The lead-in arc is moved so it ends on the first cut point. Its start
                        // becomes the new first point, and the arc point defines the curve.
                        p1.Position = orgar.StartPoint;
                        p1.ArcPos = orgar.MidPoint;
                        result[0].Insert(0, p1);
                    }
                }
            }
            if (this.LeadoutArc != null)
            {
                if (result.Count > 0 && result[result.Count-1].Count > 0)
                {
                    List<Point3DVec> oldr = result[result.Count - 1];
                    int lastId = oldr.Count - 1;

                    // The lead-out arc is translated so its start sits on the last cut point. The
                    // old last point then starts the arc, and a new point at the arc end finishes
                    // the path.
                    Arc3d orgar = new Arc3d(this.LeadoutArc);
                    Vector3d moveTo = new Vector3d(orgar.StartPoint, oldr[lastId].Position);
                    orgar.Transform(Matrix3d.Translate(moveTo.x, moveTo.y, moveTo.z));

                    {
                        Point3DVec p1 = new Point3DVec(oldr[lastId]);
                        p1.Feed = p1.Feed2;
                        p1.Position = orgar.EndPoint;
                        p1.ArcPos = null;
                        p1.UseLinearInterpolation = true;

                        // The old last point now starts the lead-out arc, and the added point ends
                        // it with no arc point.
                        oldr[lastId].Feed2 = oldr[lastId].Feed;
                        oldr[lastId].ArcPos = orgar.MidPoint;
                        oldr[lastId].UseLinearInterpolation = true;

                        result[result.Count-1].Add(p1);
                    }
                }
            }

            // The lead positions are re-derived from the computed path on every call, so Leadin
            // and Leadout follow any change in offset or arcs.
            Leadin.Position = result[0][0].Position + LeadinVec;
            Leadout.Position = result[result.Count-1][result[result.Count - 1].Count-1].Position + LeadoutVec;
            // Feeds are checked against the TVL ranges only when TAC or VOC is applied. A hit sets
            // the static warning flags, which are not reset here.
            if(apply_tac | apply_voc)
            {
                double feed;
                if (CheckTVLFeedWarning(result, out feed))
                {
                    NCLisp2.TVLWarning = true;
                    NCLisp2.TVLWarningFeed = feed;
                }
            }
            return result;
        }

        private void LogPath(List<Point3DVec> sr, int col)
        {
        }

        /// <summary>
        /// Clears TacPos on inner points whose segments to both neighbours are shorter than
        /// 0.000000001, so a point stacked on top of both neighbours loses the flag.
        /// </summary>
        private void CleanTacPos(List<Point3DVec> res)
        {
            for (int i = 1; i < res.Count - 1; i++)
            {
                Point3DVec last = res[i - 1];
                Point3DVec act = res[i];
                Point3DVec next = res[i + 1];
                if (act.TacPos && last.TacPos && next.TacPos)
                {
                    Arc3d a2 = new Arc3d(last.Position, last.ArcPos, act.Position);
                    Arc3d a1 = new Arc3d(act.Position, act.ArcPos, next.Position);
                    if (a2.Length < 0.000000001 && a1.Length < 0.000000001)
                    {
                        res[i].TacPos = false;
                    }
                }
            }
        }

        private void PlotArc3d(Arc3d ap, int v)
        {
            CadAPI.AddPoly(ap.Flatten(0.1,FlattenMode.Vectorizing),v);
        }

        /// <summary>
        /// True when the z values of all points and arc points agree within 0.01.
        /// </summary>
        private bool IsOnXYPlane(List<Point3DVec> sr)
        {
            double zmin = Double.MaxValue;
            double zmax = Double.MinValue;
            for (int i = 0; i < sr.Count; i++)
            {
                if (sr[i].Position.Z < zmin)
                    zmin = sr[i].Position.z;
                if (sr[i].Position.Z > zmax)
                    zmax = sr[i].Position.z;
                if (sr[i].ArcPos != null)
                {
                    if (sr[i].ArcPos.Z < zmin)
                        zmin = sr[i].ArcPos.z;
                    if (sr[i].ArcPos.Z > zmax)
                        zmax = sr[i].ArcPos.z;
                }
            }
            return Calc.Equals(zmin, zmax, 0.01);
        }

        /// <summary>
        /// Largest angle between a cut vector and the nearer of +Z and -Z, in degrees, so the
        /// values lie between 0 and 90. An empty list gives 0.
        /// </summary>
        private double GetMaxTilt(List<Point3DVec> sr)
        {
            double angle = 0;
            foreach (Point3DVec p in sr)
            {
                double v = 0;
                if (p.CutDir.z < 0)
                {
                    v = p.CutDir.Angle(-Vector3d.ZAxis) * (180 / Math.PI);
                }
                else
                {
                    v = p.CutDir.Angle(Vector3d.ZAxis) * (180 / Math.PI);
                }
                if (v > angle)
                    angle = v;
            }
            return angle;
        }

        /// <summary>
        /// Smallest such angle. The start value 100000 is returned for an empty list.
        /// </summary>
        private double GetMinTilt(List<Point3DVec> sr)
        {
            double res = 100000;
            foreach (Point3DVec p in sr)
            {
                double v = 0;
                if (p.CutDir.z < 0)
                {
                    v = p.CutDir.Angle(-Vector3d.ZAxis) * (180 / Math.PI);
                }
                else
                {
                    v = p.CutDir.Angle(Vector3d.ZAxis) * (180 / Math.PI);
                }
                if (v < res)
                    res = v;
            }
            return res;
        }

        /// <summary>
        /// Returns the first feed, start or end, that lies outside the TAC range of the TVL data
        /// for the point's engagement, taken as the cut vector length. The range runs from the x of
        /// the first TAC entry to the x of the last.
        /// </summary>
        private bool CheckTVLFeedWarning(List<List<Point3DVec>> pts, out double feed)
        {
            FormulaMaterial formulaMaterial = new FormulaMaterial();

            for (int j = 0; j < pts.Count; j++)
            {
                for (int i = 0; i < pts[j].Count; i++)
                {
                Point3DVec vec = pts[j][i];
                TVLData tvl = formulaMaterial.GetTVLData(vec.CutDir.Length);
                if (tvl != null && tvl.TAC != null)
                {
                    double min = tvl.TAC[0].x;
                    double max = tvl.TAC[tvl.TAC.Count - 1].x;
                    if (vec.Feed < min || vec.Feed > max)
                    {  
                        feed = vec.Feed;
                        return true;
                    }
                    if (vec.Feed2 < min || vec.Feed2 > max)
                    {
                        feed = vec.Feed2;
                        return true;
                    }
                }
                }
            }
            feed = 0;
            return false;
        }

        /// <summary>
        /// Decides fixed speed in this order: no ramping, the cached option check, then a fixed or
        /// machine-controlled speed mode. After that, water machines with corner slowdown use
        /// variable speed, and every other non-AWJ machine uses fixed speed.
        /// </summary>
        private bool IsFixedSpeed()
        {
            if(this.NoSpeedRamping)
            { return true; }
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // The option is checked once and cached for every instance.
            if (!CHECKAWJ.HasValue)
                CHECKAWJ = CoreAPI.CheckOption(MapMessages.Message861923, true, true, true);

            if (CHECKAWJ == false)
                return true;                     // Disable variable speed

            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == SpeedMode.ByMachine)
                return true;
            if (mac.Type == MachineType.WATER && mat.SelectedThickness.WaterSlowDownInCorners)
                return false;

            return mac.Type != MachineType.AWJ;
        }

        /// <summary>
        /// Sets fixed feeds. Water machines with corner slowdown recompute the path as a PartPoly
        /// with slowdowns. Otherwise every point gets the material speed for the machine type, or
        /// the marking speed when marking.
        /// </summary>
        private void ApplyFixedSpeed(List<Point3DVec> respp, bool marking)
        {    
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            if (mac.Type == MachineType.WATER && mat.SelectedThickness.WaterSlowDownInCorners)
            {
                // Convert to partpath
                PartPoly poly = PrepCut3d.Point3DVec.ToPartPoly(respp);
                List<Vector3d> otherVecs = null;
                // The compensation side is passed to the PartPoly calculation. Off and any other
                // value give no side, which also turns off compensation there.
                Side side = (this.Compensation == Compensation.ToolOnLeft) ? Side.Left : ((this.Compensation == Compensation.ToolOnRight) ? Side.Right : Side.None);
                poly = Abrasive2.Calculate(poly, side, side != Side.None, mat,
                                      mac,
                                     BevelMode.None, false, true, Quality.None,
                                      ref otherVecs, !poly.RampingOn);
                if (poly.NodeCount > 1)
                {
                    // The last node takes the end feed of the node before it, so the path ends
                    // without a jump in feed.
                    poly[poly.NodeCount - 1].Feed = poly[poly.NodeCount - 2].Feed2;
                    poly[poly.NodeCount - 1].Feed2 = poly[poly.NodeCount - 2].Feed2;
                }

                // The list is refilled in place, so the caller's list holds the new points.
                respp.Clear();
                respp.AddRange(poly.ToPoint3DVec(BevelMode.None, Quality.None));
            }
            else
            {
                for (int i = 0; i < respp.Count; i++)
                {
                    if (marking)
                    {
                        respp[i].Feed = respp[i].Feed2 = mat.MarkingSpeed;
                    }
                    else
                    {
                        // A machine-controlled speed mode is switched to fixed speed on the
                        // machine object, so any later read of SpeedMode sees the change.
                        if (mac.SpeedMode == SpeedMode.ByMachine)
                            mac.SpeedMode = SpeedMode.FixedSpeed;
                        if (mac.Type == MachineType.AWJ)
                            respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.AWJFixedSpeed;
                        else if (mac.Type == MachineType.WATER)
                            respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.WaterCuttingSpeed;
                        else if (mac.Type == MachineType.PLASMA)
                            respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.PlasmaCuttingSpeed;
                        else if (mac.Type == MachineType.GAS)
                            respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.OxyfuelCuttingSpeed;
                        else if (mac.Type == MachineType.LASER)
                        {
                            // Laser feeds follow each point's quality. A quality not listed keeps
                            // the point's previous feeds, as do machine types not listed above.
                            if (respp[i].Q == Quality.XRough)
                                respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedXFast;
                            else if (respp[i].Q == Quality.Rough)
                                respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedFast;
                            else if (respp[i].Q == Quality.Medium)
                                respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedMedium;
                            else if (respp[i].Q == Quality.Fine)
                                respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedSlow;
                            else if (respp[i].Q == Quality.XFine)
                                respp[i].Feed = respp[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedXSlow;
                        }

                    }
                }

            }

        }


        /// <summary>
        /// Single-list variant without micro-joint splitting, leads or fixed vector. Feeds are
        /// planned first, then the path is offset with per-point VOC at half the machine tool
        /// diameter, engagement is applied and arcs are fitted with 1 degree and 0.5. It returns
        /// null without data.
        /// </summary>
        public List<Point3DVec> CalculateLABFORM()
        {
            List<List<Point3DVec>> result = new List<List<Point3DVec>>();
            if (Data5X == null || Data5X.lines.Count <= 0)
                return null;
            Data5X.stock = this.Part.Bev5XStock;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // MAC Accuracy
            double macAccuracy = mac.VectorizingAcc;
            if (this.FlattenAcc > 0)
                macAccuracy = this.FlattenAcc;
            // Unlike in Calculate, the accuracy is not capped here.
            macAccuracy += .0001;


            double toolRadius = mac.ToolDiameter * 0.5;

            List<Point3DVec> orgData = Data5X.ToPoints();

            orgData = FormulaLabForm.PlanFeeds3(
                orgData, this.Compensation, false, false,
                false, true, 0.1,
                macAccuracy * 1.5, null, 0,
                0.1, false);
            orgData = Offset(orgData, toolRadius, this.Compensation, true);

            foreach (Point3DVec pl in orgData)
                Data5X.SetEngagement(pl);

            orgData = ArcFit3d.Execute(orgData, macAccuracy, Math.PI / 180, 0.5);                

            return orgData;
        }

        /// <summary>
        /// Adds the path to the drawing as 3-point arcs in XY, plus a yellow line for each
        /// segment's cut vector in XY.
        /// </summary>
        private void PlotPoints(List<Point3DVec> sr, int v)
        {

            StringBuilder lispfile = new StringBuilder();
            Poly2d np = new Poly2d();
            for (int i = 1; i < sr.Count; i++)
            {
                Arc3d cutting = new Arc3d(sr[i - 1].Position, sr[i - 1].ArcPos, sr[i].Position);
                {
                    Point2d p0 = new Point2d(cutting.StartPoint.x, cutting.StartPoint.y);
                    Point2d p2 = new Point2d(cutting.MidPoint.x, cutting.MidPoint.y);
                    Point2d p1 = new Point2d(cutting.EndPoint.x, cutting.EndPoint.y);
                    EntityArc ct = new EntityArc(cutting.ToArc2d(0));
                    ct.SetXDATA(MapMessages.Message4063, sr[i - 1].Feed.ToString());
                    ct.SetXDATA(MapMessages.Message4064, sr[i - 1].Feed2.ToString());
                    ct.Color = v;
                    np.Add(Arc2d.Create3p(p0,p2, p1));
                    CadAPI.AddLine(new Line2d(p0, p0 + new Vector2d(sr[i - 1].CutDir.x, sr[i - 1].CutDir.y)), CadColor.Yellow);
                }

            }
            CadAPI.AddPoly(np, v);
        }

        /// <summary>
        /// Inserts speed-up sections. For each speed-up joint, the nearest spot on the path gets a
        /// new point. From there forward, the feed is raised to the machine's maximum over the
        /// joint width, and the segment where the width ends is split. The list is changed in place
        /// and returned.
        /// </summary>
        private List<Point3DVec> ApplySpeedMicrojoints(List<Point3DVec> abrpoints, List<Microjoint5X> microJoints)
        {
            if (microJoints == null)
                return abrpoints;
            List<Microjoint5X> sps = new List<Microjoint5X>();
            foreach (Microjoint5X j in microJoints)
            {
                if (j.SpeedUp)
                    sps.Add(j);
            }
            if (sps.Count <= 0)
                return abrpoints;

            Matrix3d mx = new Matrix3d();
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            foreach (Microjoint5X mj in sps)
            {
                Point3d pos = new Point3d(mj.pos.X, mj.pos.Y, mj.pos.Z);
                pos.Transform(mx);

                Point3d closest = null;
                double closestDist = double.MaxValue;
                int index = 0;

                // find closest pos
                for (int i = 1; i < abrpoints.Count; i++)
                {
                    // The nearest spot is searched over every segment, lines and arcs alike. index
                    // is the end point of the best segment, which is where the new point is
                    // inserted.
                    Point3d pp = new Arc3d(abrpoints[i - 1].Position, abrpoints[i - 1].ArcPos, abrpoints[i].Position).ClosestPoint(pos);
                    double l = pp.Distance(pos);
                    if (l < closestDist)
                    {
                        closestDist = l;
                        closest = pp;
                        index = i;
                    }
                }
                if (closest != null)
                {
                    Arc3d arc = new Arc3d(abrpoints[index - 1].Position, abrpoints[index - 1].ArcPos, abrpoints[index].Position);
                    double p = arc.Param(closest);
                    Vector3d dir = arc.InterpolateVectors(abrpoints[index - 1].CutDir, abrpoints[index].CutDir,
                         p, true, false);
                    double mj_feed = Calc.Interpolate(abrpoints[index - 1].Feed, abrpoints[index].Feed, p);
                    Arc3d arc1, arc2;
                    arc.Split(p, out arc1, out arc2);

                    // The joint point gets an interpolated vector and feed, and the point before
                    // it ends at that feed, so the feed is continuous at the joint.
                    Point3DVec p1 = new Point3DVec(closest, dir, mj_feed, abrpoints[index - 1].Feed2);
                    abrpoints.Insert(index, p1);
                    abrpoints[index - 1].Feed2 = mj_feed;
                    if (!arc.Linear)
                    {
                        abrpoints[index - 1].ArcPos = arc1.MidPoint;
                        abrpoints[index].ArcPos = arc2.MidPoint;
                    }

                    // Speed up section
                    double length = 0;
                    for (int i = index; i < abrpoints.Count - 1; i++)
                    {
                        arc = new Arc3d(abrpoints[i].Position, abrpoints[i].ArcPos, abrpoints[i + 1].Position);
                        // Segments that fit entirely within the joint width get the machine's
                        // maximum cutting feed. The segment that crosses the width is split at the
                        // remaining length.
                        if (length + arc.Length < mj.width)
                        {
                            abrpoints[i].Feed = mac.SpeedMaxCutting;
                            abrpoints[i].Feed2 = mac.SpeedMaxCutting;
                            length += arc.Length;
                        }
                        else
                        {
                            // The fraction of the segment still inside the width. Example: length
                            // so far 2, segment 3, width 4 gives (3 − 1) / 3 ≈ 0.667.
                            p = ((arc.Length - (length + arc.Length - mj.width)) / arc.Length);
                            pos = arc.Eval(p);
                            mj_feed = Calc.Interpolate(abrpoints[i].Feed, abrpoints[i].Feed2, p);
                            double oldFeed2 = abrpoints[i].Feed2;
                            dir = arc.InterpolateVectors(abrpoints[i].CutDir, abrpoints[i + 1].CutDir,
                                 p, true, false);

                            arc.Split(p, out arc1, out arc2);
                            abrpoints.Insert(i + 1, new Point3DVec(pos, dir, mj_feed, oldFeed2));
                            abrpoints[i].Feed = mac.SpeedMaxCutting;
                            abrpoints[i].Feed2 = mac.SpeedMaxCutting;
                            if (!arc.Linear)
                            {
                                abrpoints[i].ArcPos = arc1.MidPoint;
                                abrpoints[i + 1].ArcPos = arc2.MidPoint;
                            }
                            break;
                        }
                    }
                    // The joint point itself also runs at maximum feed. It is set after the
                    // forward section.
                    p1.Feed = mac.SpeedMaxCutting;
                    p1.Feed2 = mac.SpeedMaxCutting;
                }
            }
            return abrpoints;
        }

        /// <summary>
        /// Cuts the path into pieces around every non-speed-up joint and returns only the pieces to
        /// be cut, in path order.
        /// </summary>
        private List<List<Point3DVec>> SplitOnOff(List<Point3DVec> lines, double radius)
        {
            var subparts = new List<List<Point3DVec>>();

            // Build poly of input
            var pol = new Poly3d();
            foreach(var l in lines)
                pol.Add(l.Position.X, l.Position.Y,l.Position.Z);
            // The polyline through the points ignores arc points. Its length sets how far each gap
            // reaches in parameter terms.
            double len = pol.Length;


            // Calculate split locations
            List<Point3d> splits = new List<Point3d>();
            foreach (Microjoint5X mj in MicroJoints)
            {
                if (!mj.SpeedUp)
                {
                    Point3d mjPos = new Point3d(mj.pos.X, mj.pos.Y, mj.pos.Z);
                    // The cut-out length is converted to a fraction of the whole polyline.
                    // Example: width 3, radius 0.5 and a path length of 200 give (3 + 1) * 0.5 /
                    // 200 = 0.01 on each side of the joint.
                    double md = (mj.width + radius * 2) * 0.5 / len;
                    double mp = pol.Param(pol.ClosestPoint(new Point3d(mjPos.X, mjPos.Y, mjPos.Z)));
                    double start = mp - md;
                    double end = mp + md;
                    // The range is clamped to [0, 1], so a joint near either end gives a shorter
                    // gap rather than a parameter off the polyline.
                    if (start < 0)
                        start = 0;
                    if (end > 1)
                        end = 1;
                    Point3d oldP = pol.Eval(start);
                    Point3d newP = pol.Eval(end);
                    // Split points are added in pairs, start then end, so the sub-paths alternate
                    // between cut and gap. The filter at the end keeps every second sub-path for
                    // this reason.
                    splits.Add(oldP);
                    splits.Add(newP);
                }
            }



            if (splits.Count <= 0)
            {
                subparts.Add(new List<Point3DVec>(lines));
                return subparts;
            }


            // Build split lines


            var cur = new List<Point3DVec>();
            // The first point starts the first piece. start_i is the next input point to consider
            // and only grows, so each split point is searched from where the previous one was
            // found.
            cur.Add(lines[0]);
            int start_i = 1;

            // The split points are searched in list order from start_i onward. Joints must
            // therefore be stored in path order, or a later split point can be passed before it is
            // reached.
            foreach (Point3d pl in splits)
            {
                bool foundSplit = false;
                for (int i = start_i; i < lines.Count; i++)
                {
                    var last = cur[cur.Count - 1];
                    var cpo = lines[i];
                    Line3d li = new Line3d(last.Position, cpo.Position);
                    Line3d li2 = new Line3d(lines[i-1].Position, cpo.Position);
                    // The distance is measured from the last added point, which may itself be an
                    // inserted split point. Two joints on the same segment therefore split that
                    // segment twice.
                    if (li.Distance(pl) < 0.0001)
                    {
                        // Split it
                        Point3DVec po = last.Interpolate(cpo, li.Param(pl));
                        cur.Add(po);
                        subparts.Add(cur);
                        cur = new List<Point3DVec>();
                        // A copy of the split point starts the next sub-path, so the neighbouring
                        // pieces share a position without sharing the object.
                        cur.Add(new Point3DVec(po));
                        foundSplit = true;
                        break;
                    }
                    else
                    {
                        // Points before the split point are copied into the current piece, and
                        // start_i advances so they are not copied again.
                        cur.Add(lines[i]);
                        start_i++;
                    }
                }
            }
            // Points after the last split point finish the last piece.
            for (int i = start_i; i < lines.Count; i++)
            {
                cur.Add(lines[i]);
            }
            subparts.Add(cur);


            // Filter off lines
            List<List<Point3DVec>> res = new List<List<Point3DVec>>();
            // Even indices are the pieces outside the joint gaps; odd indices are the gaps and are
            // dropped. With two joints, five pieces become three cut paths.
            for (int i = 0; i < subparts.Count; i += 2)
            {
                res.Add(subparts[i]);
            }

            return res;
        }

        /// <summary>
        /// Offsets several source polylines in one call. Each node remembers the index of its
        /// source list, so quality and loop marks can still be assigned after the offset has merged
        /// or split nodes.
        /// </summary>
        private List<Point3DVec> Offset(List<List<Point3DVec>> llines, double radius, Compensation compensation, bool addloops)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // Call offset

            List<Cutting5xNode> nodes = new List<Cutting5xNode>();
            List<Quality> orgQs = new List<Quality>();
            for (int k = 0; k < llines.Count; k++)
            {
                // The quality of each source list is taken from its first point, so an empty
                // source list would throw here.
                orgQs.Add(llines[k][0].Q);
                foreach (Point3DVec p in llines[k])
                {
                    // Cut vectors are reversed for the offset and reversed back when the results
                    // are read.
                    Cutting5xNode n = new Cutting5xNode(new Point3d(p.Position), new Vector3d(-p.CutDir), 0);
                    n.OriginalIndex = k;
                    // A positive offset is to the left. Right, or any other compensation, uses the
                    // negative radius.
                    n.offset = (compensation == Compensation.ToolOnLeft) ? radius : -radius;
                    nodes.Add(n);
                }
            }

            List<Cutting5xNode> offs;
            // With radius 0 the offset is skipped, so nodes are passed through unchanged.
            if (radius == 0)
                offs = nodes;
            else offs = OffsetToolpath3d4.Offset(nodes, false, Data5X.CutType == CuttingType.Ruled, false, TubeAxis != null);

            if (addloops)
            {
                // Add loops
                LoopCalculator a = new LoopCalculator((KerfType)compensation,Data5X.LoopsTilt,Data5X.LoopsAngle,Data5X.LoopsMinimal,
                    Data5X.LoopsType,Data5X.LoopsMinRadius,mac.HeadMaxTilt,mac.MaxToolDiameter);
                offs = a.CreateLoops(offs);
            }

            List<Point3DVec> result = new List<Point3DVec>();
            int np = 0;
            for(int z=0;z<offs.Count;z++)
            {
                Cutting5xNode n = offs[z];
                // The feeds of 200 are placeholders. Feed planning sets the real values later.
                Point3DVec p = new Point3DVec(n.pt, (-n.CutVector), 200, 200);
                p.Q = orgQs[n.OriginalIndex];

                // A point becomes a loop point when its neighbour comes from another source
                // polyline and lies over 0.1 away.
                if (addloops && np > 0 && (n.OriginalIndex != offs[np - 1].OriginalIndex && n.pt.Distance(offs[np - 1].pt) > 0.1))
                    p.Loop = true;
                else if (addloops && np < offs.Count -1 && (n.OriginalIndex != offs[np + 1].OriginalIndex && n.pt.Distance(offs[np + 1].pt) > 0.1))
                    p.Loop = true;
                result.Add(p);

                np++;
            }

            return result;
        }

        /// <summary>
        /// Offsets one point list, with per-point VOC changes when apply_voc is set. OriginalIndex
        /// is the point index, so quality and TacPos come from the source point.
        /// </summary>
        private List<Point3DVec> Offset(List<Point3DVec> lines, double radius, Compensation compensation, bool apply_voc)
        {
            FormulaMaterial mat = new FormulaMaterial();


            List<Cutting5xNode> nodes = new List<Cutting5xNode>();
            for (int i = 0; i < lines.Count; i++)
            {
                Cutting5xNode n = new Cutting5xNode(new Point3d(lines[i].Position), new Vector3d(-lines[i].CutDir), 0);
                n.OriginalIndex = i;
                n.offset = (compensation == Compensation.ToolOnLeft) ? radius : -radius;

                if (apply_voc)
                {
                    double head, feed, ratio;
                    mat.TVL(lines[i].CutDir.Length, lines[i].Feed, out head, out feed, out ratio);
                    // With VOC the offset is changed by half the TVL value per point, with the
                    // sign following the side. This changes the local kerf.
                    feed = -feed * 0.5;
                    feed = compensation == Compensation.ToolOnLeft ? feed : -feed;
                    n.offset += feed;
                }

                nodes.Add(n);
            }
            List<Cutting5xNode> offs = OffsetToolpath3d4.Offset(nodes, false, Data5X.CutType == CuttingType.Ruled, false, TubeAxis != null);
            List<Point3DVec> result = new List<Point3DVec>();

            int oldi = -1;
            foreach (Cutting5xNode n in offs)
            {
                Point3DVec p = new Point3DVec(n.pt, (-n.CutVector), 200, 200);
                p.Q = lines[n.OriginalIndex].Q;
                // TacPos is copied only to the first offset node of each source point, so points
                // the offset splits off do not repeat it.
                if (n.OriginalIndex != oldi)
                    p.TacPos = lines[n.OriginalIndex].TacPos;            
                oldi = n.OriginalIndex;
                result.Add(p);

            }
            return result;
        }

        /// <summary>
        /// Writes the operation settings after the base data. The Leadin and Leadout positions are
        /// saved as last computed, and micro-joint keys carry the joint index as a suffix.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);


            wd.WriteBool(where, MapMessages.Message4065, Data5X != null);
            if (Data5X != null)
                this.WriteData5X(wd, where, Data5X);

            // The joint count is written first, so ReadFromXml knows how many indexed keys to
            // read.
            wd.WriteInteger(where, MapMessages.Message4066, MicroJoints.Count);
            for (int i = 0; i < MicroJoints.Count; i++)
            {
                wd.WriteReal(where, MapMessages.Message4067 + i, MicroJoints[i].pos.X);
                wd.WriteReal(where, MapMessages.Message4068 + i, MicroJoints[i].pos.Y);
                wd.WriteReal(where, MapMessages.Message4069 + i, MicroJoints[i].pos.Z);
                wd.WriteReal(where, MapMessages.Message4070 + i, MicroJoints[i].width);
                wd.WriteReal(where, MapMessages.Message4071 + i, MicroJoints[i].SpeedUpFeed);
                wd.WriteReal(where, MapMessages.Message4072 + i, MicroJoints[i].par);
                wd.WriteReal(where, MapMessages.Message4073 + i, MicroJoints[i].lin);
                wd.WriteReal(where, MapMessages.Message4074 + i, MicroJoints[i].lout);
                wd.WriteInteger(where, MapMessages.Message4075 + i, (int)MicroJoints[i].piercing);
                wd.WriteBool(where, MapMessages.Message4076 + i, MicroJoints[i].TiltedPiercing);
                wd.WriteBool(where, MapMessages.Message4077 + i, MicroJoints[i].SpeedUp);
            }

            wd.WriteReal(where, MapMessages.Message4078, Leadin.Position.x);
            wd.WriteReal(where, MapMessages.Message4079, Leadin.Position.y);
            wd.WriteReal(where, MapMessages.Message4080, Leadin.Position.z);
            wd.WriteReal(where, MapMessages.Message4081, Leadin.CutDir.x);
            wd.WriteReal(where, MapMessages.Message4082, Leadin.CutDir.y);
            wd.WriteReal(where, MapMessages.Message4083, Leadin.CutDir.z);
            wd.WriteReal(where, MapMessages.Message4084, Leadinplane.x);
            wd.WriteReal(where, MapMessages.Message4085, Leadinplane.y);
            wd.WriteReal(where, MapMessages.Message4086, Leadinplane.z);
            wd.WriteReal(where, MapMessages.Message4087, Leadin.Feed);

            wd.WriteReal(where, MapMessages.Message4088, LeadinVec.x);
            wd.WriteReal(where, MapMessages.Message4089, LeadinVec.y);
            wd.WriteReal(where, MapMessages.Message4090, LeadinVec.z);
            wd.WriteReal(where, MapMessages.Message4091, LeadoutVec.x);
            wd.WriteReal(where, MapMessages.Message4092, LeadoutVec.y);
            wd.WriteReal(where, MapMessages.Message4093, LeadoutVec.z);

            wd.WriteBool(where, MapMessages.Message4094, LeadinArc != null);
            if (LeadinArc != null)
            {
                wd.WriteReal(where, MapMessages.Message4095, LeadinArc.StartPoint.x);
                wd.WriteReal(where, MapMessages.Message4096, LeadinArc.StartPoint.y);
                wd.WriteReal(where, MapMessages.Message4097, LeadinArc.StartPoint.z);
                wd.WriteReal(where, MapMessages.Message4098, LeadinArc.MidPoint.x);
                wd.WriteReal(where, MapMessages.Message4099, LeadinArc.MidPoint.y);
                wd.WriteReal(where, MapMessages.Message4100, LeadinArc.MidPoint.z);
                wd.WriteReal(where, MapMessages.Message4101, LeadinArc.EndPoint.x);
                wd.WriteReal(where, MapMessages.Message4102, LeadinArc.EndPoint.y);
                wd.WriteReal(where, MapMessages.Message4103, LeadinArc.EndPoint.z);
            }
            wd.WriteBool(where, MapMessages.Message4104, LeadoutArc != null);
            if (LeadoutArc != null)
            {
                wd.WriteReal(where, MapMessages.Message4105, LeadoutArc.StartPoint.x);
                wd.WriteReal(where, MapMessages.Message4106, LeadoutArc.StartPoint.y);
                wd.WriteReal(where, MapMessages.Message4107, LeadoutArc.StartPoint.z);
                wd.WriteReal(where, MapMessages.Message4108, LeadoutArc.MidPoint.x);
                wd.WriteReal(where, MapMessages.Message4109, LeadoutArc.MidPoint.y);
                wd.WriteReal(where, MapMessages.Message4110, LeadoutArc.MidPoint.z);
                wd.WriteReal(where, MapMessages.Message4111, LeadoutArc.EndPoint.x);
                wd.WriteReal(where, MapMessages.Message4112, LeadoutArc.EndPoint.y);
                wd.WriteReal(where, MapMessages.Message4113, LeadoutArc.EndPoint.z);
            }

            wd.WriteReal(where, MapMessages.Message4114, Leadout.Position.x);
            wd.WriteReal(where, MapMessages.Message4115, Leadout.Position.y);
            wd.WriteReal(where, MapMessages.Message4116, Leadout.Position.z);
            wd.WriteReal(where, MapMessages.Message4117, Leadout.CutDir.x);
            wd.WriteReal(where, MapMessages.Message4118, Leadout.CutDir.y);
            wd.WriteReal(where, MapMessages.Message4119, Leadout.CutDir.z);
            wd.WriteReal(where, MapMessages.Message4120, Leadoutplane.x);
            wd.WriteReal(where, MapMessages.Message4121, Leadoutplane.y);
            wd.WriteReal(where, MapMessages.Message4122, Leadoutplane.z);
            wd.WriteReal(where, MapMessages.Message4123, Leadout.Feed);

            wd.WriteBool(where, MapMessages.Message4124, FixedVector != null);
            if (FixedVector != null)
            {
                wd.WriteReal(where, MapMessages.Message4125, FixedVector.x);
                wd.WriteReal(where, MapMessages.Message4126, FixedVector.y);
                wd.WriteReal(where, MapMessages.Message4127, FixedVector.z);
            }

            wd.WriteInteger(where, MapMessages.Message2990, (int)quality);
            wd.WriteInteger(where, MapMessages.Message2989, (int)piercing);
            wd.WriteBool(where, MapMessages.Message4128, TiltedPiercing);
            wd.WriteBool(where, MapMessages.Message4129, SupressTilt);
            wd.WriteReal(where, MapMessages.Message4130, FlattenAcc);

            wd.WriteBool(where, MapMessages.Message4139, TACOn);
            wd.WriteBool(where, MapMessages.Message4140, VOCOn);
            wd.WriteBool(where, MapMessages.Message4141, LAGOn);
            wd.WriteBool(where, MapMessages.Message4142, NoSpeedRamping);
            wd.WriteBool(where, MapMessages.Message4131, Marking);

            wd.WriteBool(where, MapMessages.Message4132, Stop);
            wd.WriteBool(where, MapMessages.Message4133, ConditionalStop);
            wd.WriteString(where, MapMessages.Message4134, StopMessage);
            wd.WriteReal(where, MapMessages.Message4143, StopPos.x);
            wd.WriteReal(where, MapMessages.Message4144, StopPos.y);
            wd.WriteReal(where, MapMessages.Message4145, StopPos.z);

            wd.WriteInteger(where, MapMessages.Message4135, (int)Compensation);
            wd.WriteReal(where, MapMessages.Message4136, ToolDiameter);

            wd.WriteReal(where, MapMessages.Message4146, DeltaKerf);

            wd.WriteBool(where, MapMessages.Message4147, ToggleStart);

            wd.WriteBool(where, MapMessages.Message4148, this.MeasurePoint != null);
            if (MeasurePoint != null)
            {
                wd.WriteReal(where, MapMessages.Message4149, MeasurePoint.Position.x);
                wd.WriteReal(where, MapMessages.Message4150, MeasurePoint.Position.y);
                wd.WriteReal(where, MapMessages.Message4151, MeasurePoint.Position.z);
                wd.WriteReal(where, MapMessages.Message4152, MeasurePoint.CutDir.x);
                wd.WriteReal(where, MapMessages.Message4153, MeasurePoint.CutDir.y);
                wd.WriteReal(where, MapMessages.Message4154, MeasurePoint.CutDir.z);
            }
            wd.WriteString(where, MapMessages.Message4155, MeasureAttribute);

            wd.WriteBool(where, MapMessages.Message4137, this.DataPoint != null);
            if (DataPoint != null)
            {
                wd.WriteReal(where, MapMessages.Message4138, DataPoint.Position.x);
                wd.WriteReal(where, MapMessages.Message4156, DataPoint.Position.y);
                wd.WriteReal(where, MapMessages.Message4157, DataPoint.Position.z);
                wd.WriteReal(where, MapMessages.Message4158, DataPoint.CutDir.x);
                wd.WriteReal(where, MapMessages.Message4159, DataPoint.CutDir.y);
                wd.WriteReal(where, MapMessages.Message4160, DataPoint.CutDir.z);
            }
            wd.WriteBool(where, MapMessages.MessageDataPointProbeDir, DataPointProbeDir);

            wd.WriteBool(where, MapMessages.Message4161, TubeAxis != null);
            if (this.TubeAxis != null)
            {
                wd.WriteReal(where, MapMessages.Message4162, TubeAxis.Start.x);
                wd.WriteReal(where, MapMessages.Message4163, TubeAxis.Start.y);
                wd.WriteReal(where, MapMessages.Message4164, TubeAxis.Start.z);
                wd.WriteReal(where, MapMessages.Message4165, TubeAxis.End.x);
                wd.WriteReal(where, MapMessages.Message4166, TubeAxis.End.y);
                wd.WriteReal(where, MapMessages.Message4167, TubeAxis.End.z);
                wd.WriteBool(where, MapMessages.Message4168, SixAxis);
                wd.WriteBool(where, MapMessages.Message4169, SixAxisMinimizeTilt);
                wd.WriteBool(where, MapMessages.Message4170, SixAxisToCenter);
                wd.WriteReal(where, MapMessages.Message4171, SixAxisRot);
            }
            wd.WriteReal(where, MapMessages.Message4172, RapidPos);
            wd.WriteReal(where, MapMessages.Message4173, EndRapidPos);
            // An empty or missing rapid is saved as count 0, which ReadRapidPoly reads back as
            // null.
            WriteRapidPoly(Rapid, wd, where);
        }

        /// <summary>
        /// Point lists are saved as compressed binary in base64. A list for which SavePoints
        /// returns null is skipped, and ReadData5X also skips a missing index.
        /// </summary>
        private void WriteData5X(DIGWriterData wd, XmlNode where, ToolpathData5X dx)
        {
            wd.WriteInteger(where, MapMessages.Message4174, dx.lines.Count);
            for (int i = 0; i < dx.lines.Count; i++)
            {
                byte[] tus = this.SavePoints(dx.lines[i]);
                if (tus != null)
                {
                    string base64 = Convert.ToBase64String(tus, Base64FormattingOptions.InsertLineBreaks);
                    wd.WriteString(where, MapMessages.Message4175 + i, base64);
                }
            }

            if (dx.vertices != null)
            {
                wd.WriteInteger(where, MapMessages.Message4176, dx.vertices.Count);
                for (int i = 0; i < dx.vertices.Count; i++)
                {
                    wd.WriteReal(where, "VertX" + i, dx.vertices[i].X);
                    wd.WriteReal(where, "VertY" + i, dx.vertices[i].Y);
                    wd.WriteReal(where, "VertZ" + i, dx.vertices[i].Z);
                }
            }
            if (dx.ExtraStandoff != null)
            {
                wd.WriteInteger(where, MapMessages.Message4177, dx.ExtraStandoff.Count);
                for (int i = 0; i < dx.ExtraStandoff.Items.Count; i++)
                {
                    wd.WriteReal(where, MapMessages.Message4178 + i, dx.ExtraStandoff.Items[i].Key);
                    wd.WriteReal(where, "ExtraStandoffVal" + i, dx.ExtraStandoff.Items[i].Value);
                }
            }

            if (dx.Subcurve != null)
            {
                // The stored count is twice the edge count, while 2 × EdgeCount + 1 points are
                // written: start and middle of each edge plus the final end. Example: 3 edges give
                // count 6 and points 0 to 6.
                wd.WriteInteger(where, MapMessages.Message4179, dx.Subcurve.EdgeCount*2);
                int m = 0;
                for (int i = 0; i < dx.Subcurve.EdgeCount; i++)
                {
                    Arc3d arc = dx.Subcurve.Arc(i);

                    wd.WriteReal(where, MapMessages.Message4180 + m, arc.StartPoint.X);
                    wd.WriteReal(where, MapMessages.Message4181 + m, arc.StartPoint.Y);
                    wd.WriteReal(where, MapMessages.Message4182 + m, arc.StartPoint.Z);
                    m++;
                    wd.WriteReal(where, MapMessages.Message4180 + m, arc.MidPoint.X);
                    wd.WriteReal(where, MapMessages.Message4181 + m, arc.MidPoint.Y);
                    wd.WriteReal(where, MapMessages.Message4182 + m, arc.MidPoint.Z);
                    m++;
                }
                Arc3d larc = dx.Subcurve.Arc(dx.Subcurve.EdgeCount - 1);

                wd.WriteReal(where, MapMessages.Message4180 + m, larc.EndPoint.X);
                wd.WriteReal(where, MapMessages.Message4181 + m, larc.EndPoint.Y);
                wd.WriteReal(where, MapMessages.Message4182 + m, larc.EndPoint.Z);
            }

            wd.WriteReal(where, MapMessages.Message4183, dx.ToolPos.FixedOffset);
            wd.WriteReal(where, MapMessages.Message4184, dx.ToolPos.FollowOffset);
            wd.WriteReal(where, MapMessages.Message4185, dx.ToolPos.PlaneOffset);
            wd.WriteInteger(where, MapMessages.Message4186, (int)dx.ToolPos.Position);
            this.SavePlane(wd, where, MapMessages.Message4187, dx.ToolPos.OffsetPlane);

            wd.WriteReal(where, MapMessages.Message4188, dx.Engagement.Length);
            wd.WriteReal(where, MapMessages.Message4189, dx.Engagement.MaxEngagement);
            wd.WriteReal(where, MapMessages.Message4190, dx.Engagement.MinEngagement);
            wd.WriteInteger(where, MapMessages.Message4191, (int)dx.Engagement.Mode);
            this.SavePlane(wd, where, MapMessages.Message4192, dx.Engagement.Plane);

            wd.WriteInteger(where, MapMessages.Message4193, (int)dx.CutType);
            wd.WriteBool(where, MapMessages.Message4194, dx.Marking);

            // Extras
            wd.WriteBool(where, MapMessages.Message4195, dx.Loops);
            wd.WriteReal(where, MapMessages.Message4196, dx.LoopsTilt);
            wd.WriteReal(where, MapMessages.Message4197, dx.LoopsAngle);
            wd.WriteBool(where, MapMessages.Message4198, dx.LoopsTiltByMachine);
            wd.WriteBool(where, MapMessages.Message4199, dx.LoopsMinimal);
            wd.WriteInteger(where, MapMessages.Message4200, dx.LoopsType);
            wd.WriteReal(where, MapMessages.Message4201, dx.LoopsMinRadius);

            wd.WriteReal(where, MapMessages.Message2991, dx.overcut);
            wd.WriteReal(where, MapMessages.Message4202, dx.TubeRadius);
            wd.WriteBool(where, MapMessages.Message4203, dx.TubeAxis != null);
            if (dx.TubeAxis != null)
            {
                wd.WriteReal(where, MapMessages.Message4204, dx.TubeAxis.P0.X);
                wd.WriteReal(where, MapMessages.Message4205, dx.TubeAxis.P0.Y);
                wd.WriteReal(where, MapMessages.Message4206, dx.TubeAxis.P0.Z);
                wd.WriteReal(where, MapMessages.Message4207, dx.TubeAxis.P1.X);
                wd.WriteReal(where, MapMessages.Message4208, dx.TubeAxis.P1.Y);
                wd.WriteReal(where, MapMessages.Message4209, dx.TubeAxis.P1.Z);
            }
        }


        /// <summary>
        /// Reads Data5X in the order WriteData5X writes it, with defaults for keys that are
        /// missing.
        /// </summary>
        private ToolpathData5X ReadData5X(DIGReaderData rd, XmlNode where)
        {
            ToolpathData5X dx = new ToolpathData5X();

            dx.lines = new List<List<Point3DVec>>();
            int len = rd.ReadInteger(where, MapMessages.Message4174, 0);
            for (int i = 0; i < len; i++)
            {
                string base64 = rd.ReadString(where, MapMessages.Message4175 + i, MapMessages.Message50);
                if (base64 != MapMessages.Message50)
                {
                    byte[] bytes = Convert.FromBase64String(base64);
                    dx.lines.Add(this.LoadPoints(bytes));
                }
            }
            // vertices stays null unless a count is stored. ExtraStandoff is always created, even
            // when it is empty.
            len = rd.ReadInteger(where, MapMessages.Message4176, -1);
            if (len >= 0)
                dx.vertices = new List<Point3D>();
            for (int i = 0; i < len; i++)
            {
                dx.vertices.Add(new Point3D(
                    rd.ReadReal(where, "VertX" + i, 0),
                    rd.ReadReal(where, "VertY" + i, 0),
                    rd.ReadReal(where, "VertZ" + i, 0)));
            }

            len = rd.ReadInteger(where, MapMessages.Message4177, 0);
            dx.ExtraStandoff = new DoubleMap();
            for (int i = 0; i < len; i++)
            {
                dx.ExtraStandoff.Add(rd.ReadReal(where, MapMessages.Message4178 + i, 0),
                    rd.ReadReal(where, "ExtraStandoffVal" + i, 0));
            }
            len = rd.ReadInteger(where, MapMessages.Message4179, 0);
            if (len > 0)
            {
                dx.Subcurve = new Poly3D();
                // Subcurves are stored as start and middle per edge plus one final end, so each
                // step reads i, i + 1 and i + 2.
                for (int i = 0; i < len; i += 2)
                {
                    Point3d p0 = new Point3d(
                        rd.ReadReal(where, MapMessages.Message4180 + i, 0),
                        rd.ReadReal(where, MapMessages.Message4181 + i, 0),
                        rd.ReadReal(where, MapMessages.Message4182 + i, 0));
                    Point3d p1 = new Point3d(
                        rd.ReadReal(where, MapMessages.Message4180 + (i + 1), 0),
                        rd.ReadReal(where, MapMessages.Message4181 + (i + 1), 0),
                        rd.ReadReal(where, MapMessages.Message4182 + (i + 1), 0));
                    Point3d p2 = new Point3d(
                        rd.ReadReal(where, MapMessages.Message4180 + (i + 2), 0),
                        rd.ReadReal(where, MapMessages.Message4181 + (i + 2), 0),
                        rd.ReadReal(where, MapMessages.Message4182 + (i + 2), 0));

                    dx.Subcurve.Add(new Arc3d(p0, p1, p2));
                }
            }
            else
            {
                // Without arc data, a plain point list under another count key is read as a
                // polyline subcurve.
                len = rd.ReadInteger(where, MapMessages.Message4212, 0);
                if (len > 0)
                {
                    Poly3d pl = new Poly3d();
                    for (int i = 0; i < len; i++)
                    {
                        pl.Add(rd.ReadReal(where, MapMessages.Message4180 + i, 0),
                              rd.ReadReal(where, MapMessages.Message4181 + i, 0),
                              rd.ReadReal(where, MapMessages.Message4182 + i, 0));
                    }
                    dx.Subcurve = new Poly3D(pl);
                }
            }
            dx.ToolPos = new SettingsToolPos();
            // An old common offset is added to all three tool-position offsets; if missing it
            // counts as 0.
            double ro = rd.ReadReal(where, MapMessages.Message4213, 0);
            dx.ToolPos.FixedOffset = rd.ReadReal(where, MapMessages.Message4183, 0) + ro;
            dx.ToolPos.FollowOffset = rd.ReadReal(where, MapMessages.Message4184, 0) + ro;
            dx.ToolPos.PlaneOffset = rd.ReadReal(where, MapMessages.Message4185, 0) + ro;
            dx.ToolPos.Position = (ToolPosType)rd.ReadInteger(where, MapMessages.Message4186, 0);
            dx.ToolPos.OffsetPlane = this.ReadPlane(rd, where, MapMessages.Message4187);
            dx.overcut = rd.ReadReal(where, MapMessages.Message2991, 0);

            // Missing engagement values default to 1, and the mode defaults to 0.
            dx.Engagement = new SettingsEngagement();
            dx.Engagement.Length = rd.ReadReal(where, MapMessages.Message4188, 1);
            dx.Engagement.MaxEngagement = rd.ReadReal(where, MapMessages.Message4189, 1);
            dx.Engagement.MinEngagement = rd.ReadReal(where, MapMessages.Message4190, 1);
            dx.Engagement.Mode = (EngagementType)rd.ReadInteger(where, MapMessages.Message4191, 0);
            dx.Engagement.Plane = this.ReadPlane(rd, where, MapMessages.Message4192);

            dx.CutType = (CuttingType)rd.ReadInteger(where, MapMessages.Message4193, 3); // Ruled as default
            dx.Marking = rd.ReadBool(where, MapMessages.Message4194, false);

            // Extras
            dx.Loops = rd.ReadBool(where, MapMessages.Message4195, false);
            dx.LoopsTilt = rd.ReadReal(where, MapMessages.Message4196, 0.0);
            dx.LoopsAngle = rd.ReadReal(where, MapMessages.Message4197, 0.0);
            dx.LoopsTiltByMachine = rd.ReadBool(where, MapMessages.Message4198, false);
            dx.LoopsMinimal = rd.ReadBool(where, MapMessages.Message4199, false);
            dx.LoopsType = rd.ReadInteger(where, MapMessages.Message4200, 0);
            dx.LoopsMinRadius = rd.ReadReal(where, MapMessages.Message4201, 0.0);

            dx.TubeRadius = rd.ReadReal(where, MapMessages.Message4202, 0.0);
            if (rd.ReadBool(where, MapMessages.Message4203, false))
            {
                dx.TubeAxis = new Segment3D(
                    rd.ReadReal(where, MapMessages.Message4204),
                    rd.ReadReal(where, MapMessages.Message4205),
                    rd.ReadReal(where, MapMessages.Message4206),
                    rd.ReadReal(where, MapMessages.Message4207),
                    rd.ReadReal(where, MapMessages.Message4208),
                    rd.ReadReal(where, MapMessages.Message4209));
            }

            return dx;
        }

        /// <summary>
        /// Stores the origin, X axis and Y axis, each under the prefix txt plus an axis suffix.
        /// ReadPlane reads the same keys with 0 as the default.
        /// </summary>
        private void SavePlane(DIGWriterData wd, XmlNode where, string txt, Plane p)
        {
            wd.WriteReal(where, txt + MapMessages.Message5300, p.Origin.X);
            wd.WriteReal(where, txt + MapMessages.Message5301, p.Origin.Y);
            wd.WriteReal(where, txt + MapMessages.Message5302, p.Origin.Z);
            wd.WriteReal(where, txt + MapMessages.Message4214, p.AxisX.X);
            wd.WriteReal(where, txt + MapMessages.Message4215, p.AxisX.Y);
            wd.WriteReal(where, txt + MapMessages.Message4216, p.AxisX.Z);
            wd.WriteReal(where, txt + MapMessages.Message4217, p.AxisY.X);
            wd.WriteReal(where, txt + MapMessages.Message4218, p.AxisY.Y);
            wd.WriteReal(where, txt + MapMessages.Message4219, p.AxisY.Z);
        }

        private Plane ReadPlane(DIGReaderData rd, XmlNode where, string txt)
        {
            Point3D origin = new Point3D(rd.ReadReal(where, txt + MapMessages.Message5300, 0),
                rd.ReadReal(where, txt + MapMessages.Message5301, 0),
                rd.ReadReal(where, txt + MapMessages.Message5302, 0));
            Vector3D vx = new Vector3D(rd.ReadReal(where, txt + MapMessages.Message4214, 0),
                rd.ReadReal(where, txt + MapMessages.Message4215, 0),
                rd.ReadReal(where, txt + MapMessages.Message4216, 0));
            Vector3D vy = new Vector3D(rd.ReadReal(where, txt + MapMessages.Message4217, 0),
                rd.ReadReal(where, txt + MapMessages.Message4218, 0),
                rd.ReadReal(where, txt + MapMessages.Message4219, 0));
            return new Plane(origin, vx, vy);
        }


        /// <summary>
        /// Packs a point list into deflate-compressed binary in the record layout described below
        /// and returns the compressed bytes.
        /// </summary>
        private byte[] SavePoints(List<Point3DVec> points)
        {
            byte[] op = null;
            using (MemoryStream sw = new MemoryStream())
            {
                // leaveOpen is true so the memory stream stays usable after the deflate stream is
                // disposed.
                using (System.IO.Compression.DeflateStream s = new System.IO.Compression.DeflateStream(sw, System.IO.Compression.CompressionMode.Compress, true))
                {
                    BinaryWriter bu = new BinaryWriter(s);

                    // The record layout is: three marker bytes, the version int, the count, then
                    // per point six floats (position, cut direction), two float feeds, the quality
                    // int, a bool flag and, if set, three floats for the arc point. LoadPoints
                    // relies on exactly this order.
                    bu.Write((byte)'V');
                    bu.Write((byte)'E');
                    bu.Write((byte)'R');
                    bu.Write(SaveLoad.CurrentVersion);

                    bu.Write(points.Count);
                    for (int i = 0; i < points.Count; i++)
                    {
                        Point3DVec p = points[i];
                        // Values are narrowed to float here. A coordinate of 1234.56789 comes back
                        // as roughly 1234.568, so reloaded paths differ from the originals by
                        // float rounding.
                        bu.Write((float)p.Position.X);
                        bu.Write((float)p.Position.Y);
                        bu.Write((float)p.Position.Z);
                        bu.Write((float)p.CutDir.x);
                        bu.Write((float)p.CutDir.y);
                        bu.Write((float)p.CutDir.z);
                        bu.Write((float)p.Feed);
                        bu.Write((float)p.Feed2);
                        bu.Write((int)p.Q);

                        bu.Write(p.ArcPos!=null);
                        if (p.ArcPos!=null)
                        {
                            bu.Write((float)p.ArcPos.X);
                            bu.Write((float)p.ArcPos.Y);
                            bu.Write((float)p.ArcPos.Z);
                        }

                    }
                }
                // The deflate stream is disposed before ToArray because of the leaveOpen flag.
                // Only then is the compressed tail flushed into the memory stream.
                sw.Position = 0;
                op = sw.ToArray();
            }
            return op;

        }
        /// <summary>
        /// Reads the format written by SavePoints and older data. It makes two passes over the same
        /// bytes: the first only reads the optional header to learn the version, and the second
        /// reads the records.
        /// </summary>
        private List<Point3DVec> LoadPoints(byte[] pdata)
        {
            List<Point3DVec> res = new List<Point3DVec>();
            // A version of -1 remains when the marker bytes do not match. Such data is then read
            // as having no header, no quality field and only the optional arc point per record.
            int version = -1;
            using (MemoryStream reader = new MemoryStream(pdata))
            {
                using (System.IO.Compression.DeflateStream s = new System.IO.Compression.DeflateStream(reader, System.IO.Compression.CompressionMode.Decompress, true))
                {
                    BinaryReader br = new BinaryReader(s);
                    // If the marker bytes do not match, version stays -1, and the second pass
                    // reads the data from its start.
                    if (br.ReadByte() == 'V' &&
                        br.ReadByte() == 'E' &&
                        br.ReadByte() == 'R')
                    {
                        version = br.ReadInt32();
                    }
                }
            }
            using (MemoryStream reader = new MemoryStream(pdata))
            {
                using (System.IO.Compression.DeflateStream s = new System.IO.Compression.DeflateStream(reader, System.IO.Compression.CompressionMode.Decompress, true))
                {
                    BinaryReader br = new BinaryReader(s);
                    // The header is read in a first pass over a separate stream because the point
                    // count sits after it only in newer data. Above 3019 the three marker bytes
                    // and the version are skipped again here. At or below 3019 the stream starts
                    // directly with the count.
                    if (version > 3019)
                    {
                        br.ReadByte();
                        br.ReadByte();
                        br.ReadByte();
                        br.ReadInt32();
                    }

                    // Each record starts with six floats for position and vector, then Feed and
                    // Feed2. The point is built with those two feeds.
                    int count = br.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        Point3DVec p = new Point3DVec(
                            new Point3d(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()),
                            new Vector3d(br.ReadSingle(), br.ReadSingle(), br.ReadSingle()),
                            br.ReadSingle(), br.ReadSingle());
                        // The quality integer is only present from version 3017 on. Older records
                        // go straight from Feed2 to the arc flag, so this check must match the
                        // order used in SavePoints.
                        if (version > 3016)
                            p.Q = (Quality)br.ReadInt32();
                        if (br.ReadBoolean())
                        {
                            p.ArcPos = new Point3d(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                        }
                        res.Add(p);
                    }
                    br.Close();
                }
            }
            return res;
        }
        /// <summary>
        /// Stores each rapid node under its index. Name, conditional and active are stored only for
        /// active tags, and a direction only when one is set.
        /// </summary>
        internal static void WriteRapidPoly(Poly3d rapid, DIGWriterData wd, XmlNode where)
        {
            int cnt = rapid == null ? 0 : rapid.NodeCount;
            wd.WriteInteger(where, MapMessages.Message4220, cnt);
            if (cnt == 0)
                return;
            for (int i = 0; i < cnt; i++)
            {
                Point3d p = rapid[i];
                wd.WriteReal(where, MapMessages.Message4221 + i, p.X);
                wd.WriteReal(where, MapMessages.Message4222 + i, p.Y);
                wd.WriteReal(where, MapMessages.Message4223 + i, p.Z);
                if (p.Tag != null)
                {
                    RapidInfo ri = (RapidInfo)p.Tag;
                    if (ri != null && ri.Active)
                    {
                        wd.WriteString(where, MapMessages.Message4224 + i, ri.Name);
                        wd.WriteBool(where, MapMessages.Message4225 + i, ri.Conditional);
                        wd.WriteBool(where, MapMessages.Message4226 + i, ri.Active);
                    }
                    if (ri != null && ri.Direction != null)
                    {
                        wd.WriteBool(where, MapMessages.Message4227 + i, true);
                        wd.WriteReal(where, MapMessages.Message4228 + i, ri.Direction.x);
                        wd.WriteReal(where, MapMessages.Message4229 + i, ri.Direction.y);
                        wd.WriteReal(where, MapMessages.Message4230 + i, ri.Direction.z);
                    }

                }
            }

        }
        /// <summary>
        /// Reads the rapid written by WriteRapidPoly. A count of 0 returns null rather than an
        /// empty polyline.
        /// </summary>
        internal static Poly3d ReadRapidPoly(DIGReaderData rd, XmlNode where)
        {
            int cnt = rd.ReadInteger(where, MapMessages.Message4220, 0);
            if (cnt == 0)
                return null;
            Poly3d rapid = new Poly3d();
            for (int i = 0; i < cnt; i++)
            {
                double x = rd.ReadReal(where, MapMessages.Message4221 + i);
                double y = rd.ReadReal(where, MapMessages.Message4222 + i);
                double z = rd.ReadReal(where, MapMessages.Message4223 + i);
                rapid.Add(new Point3d(x, y, z));
                bool act = rd.ReadBool(where, MapMessages.Message4226 + i, false);
                string nm = rd.ReadString(where, MapMessages.Message4224 + i, MapMessages.Message50);
                bool cond = rd.ReadBool(where, MapMessages.Message4225 + i, false);
                RapidInfo ri = new RapidInfo(act, nm, cond);
                if (rd.ReadBool(where, MapMessages.Message4227 + i, false))
                {
                    x = rd.ReadReal(where, MapMessages.Message4228 + i);
                    y = rd.ReadReal(where, MapMessages.Message4229 + i);
                    z = rd.ReadReal(where, MapMessages.Message4230 + i);
                    ri.Direction = new Vector3d(x, y, z);
                    // Stored directions are normalized on reading.
                    ri.Direction.Normalize();
                }
                // Every rapid node gets a RapidInfo on reading, even if inactive, so code that
                // reads the tag finds one on every loaded node.
                rapid[rapid.NodeCount - 1].Tag = ri;
            }
            return rapid;
        }

        /// <summary>
        /// Restores the settings written by WriteToXml. Missing keys get defaults, while values
        /// read without a default depend on the reader.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            if (rd.ReadBool(where, MapMessages.Message4065, false))
                Data5X = ReadData5X(rd, where);
            // Joint defaults: width, lead-in and lead-out length 3, position parameter -1,
            // piercing type 5, tilted piercing on and no speed-up.
            int mcnt = rd.ReadInteger(where, MapMessages.Message4066, 0);
            this.MicroJoints = new List<Microjoint5X>();
            for (int i = 0; i < mcnt; i++)
            {
                Point3D amp = new Point3D(
                    rd.ReadReal(where, MapMessages.Message4067 + i, 0),
                    rd.ReadReal(where, MapMessages.Message4068 + i, 0),
                    rd.ReadReal(where, MapMessages.Message4069 + i, 0));
                double width = rd.ReadReal(where, MapMessages.Message4070 + i, 3);
                double siff = rd.ReadReal(where, MapMessages.Message4071 + i, 3);
                double par = rd.ReadReal(where, MapMessages.Message4072 + i, -1);
                double lin = rd.ReadReal(where, MapMessages.Message4073 + i, 3);
                double lout = rd.ReadReal(where, MapMessages.Message4074 + i, 3);
                PiercingType pt = (PiercingType)rd.ReadInteger(where, MapMessages.Message4075 + i, 5);
                bool cp = rd.ReadBool(where, MapMessages.Message4076 + i, true);
                bool speedUp = rd.ReadBool(where, MapMessages.Message4077 + i, false);
                MicroJoints.Add(new Microjoint5X(amp, par, width, lin, lout, pt, cp, speedUp));
            }
            this.LeadinVec = new Vector3d(
                rd.ReadReal(where, MapMessages.Message4088, 0),
                rd.ReadReal(where, MapMessages.Message4089, 0),
                rd.ReadReal(where, MapMessages.Message4090, 0));
            this.LeadoutVec = new Vector3d(
                rd.ReadReal(where, MapMessages.Message4091, 0),
                rd.ReadReal(where, MapMessages.Message4092, 0),
                rd.ReadReal(where, MapMessages.Message4093, 0));


            // The stored lead feed becomes the first feed, with 200 as the second.
            this.Leadin = new Point3DVec(
                new Point3d(
                    rd.ReadReal(where, MapMessages.Message4078),
                    rd.ReadReal(where, MapMessages.Message4079),
                    rd.ReadReal(where, MapMessages.Message4080)),
                new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4081),
                    rd.ReadReal(where, MapMessages.Message4082),
                    rd.ReadReal(where, MapMessages.Message4083)),
                rd.ReadReal(where, MapMessages.Message4087), 200);
            this.Leadout = new Point3DVec(
                new Point3d(
                    rd.ReadReal(where, MapMessages.Message4114),
                    rd.ReadReal(where, MapMessages.Message4115),
                    rd.ReadReal(where, MapMessages.Message4116)),
                new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4117),
                    rd.ReadReal(where, MapMessages.Message4118),
                    rd.ReadReal(where, MapMessages.Message4119)),
                rd.ReadReal(where, MapMessages.Message4123), 200);
            // Missing lead planes default to +Z.
            Leadinplane = new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4084, 0),
                    rd.ReadReal(where, MapMessages.Message4085, 0),
                    rd.ReadReal(where, MapMessages.Message4086, 1));
            Leadoutplane = new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4120, 0),
                    rd.ReadReal(where, MapMessages.Message4121, 0),
                    rd.ReadReal(where, MapMessages.Message4122, 1));
            if (rd.ReadBool(where, MapMessages.Message4094, false))
            {
                this.LeadinArc = new Arc3d(
                    new Point3d(
                        rd.ReadReal(where, MapMessages.Message4095),
                        rd.ReadReal(where, MapMessages.Message4096),
                        rd.ReadReal(where, MapMessages.Message4097)),
                    new Point3d(
                        rd.ReadReal(where, MapMessages.Message4098),
                        rd.ReadReal(where, MapMessages.Message4099),
                        rd.ReadReal(where, MapMessages.Message4100)),
                        new Point3d(
                        rd.ReadReal(where, MapMessages.Message4101),
                        rd.ReadReal(where, MapMessages.Message4102),
                        rd.ReadReal(where, MapMessages.Message4103)));
            }
            if (rd.ReadBool(where, MapMessages.Message4104, false))
            {
                this.LeadoutArc = new Arc3d(
                    new Point3d(
                        rd.ReadReal(where, MapMessages.Message4105),
                        rd.ReadReal(where, MapMessages.Message4106),
                        rd.ReadReal(where, MapMessages.Message4107)),
                    new Point3d(
                        rd.ReadReal(where, MapMessages.Message4108),
                        rd.ReadReal(where, MapMessages.Message4109),
                        rd.ReadReal(where, MapMessages.Message4110)),
                        new Point3d(
                        rd.ReadReal(where, MapMessages.Message4111),
                        rd.ReadReal(where, MapMessages.Message4112),
                        rd.ReadReal(where, MapMessages.Message4113)));
            }

            // A fixed vector with missing components defaults to -Z.
            if (rd.ReadBool(where, MapMessages.Message4124, false))
            {
                this.FixedVector = new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4125, 0),
                    rd.ReadReal(where, MapMessages.Message4126, 0),
                    rd.ReadReal(where, MapMessages.Message4127, -1));
            }

            TACOn = rd.ReadBool(where, MapMessages.Message4139, false);
            VOCOn = rd.ReadBool(where, MapMessages.Message4140, false);
            LAGOn = rd.ReadBool(where, MapMessages.Message4141, false);
            NoSpeedRamping = rd.ReadBool(where, MapMessages.Message4142, false);

            this.quality = (Quality)rd.ReadInteger(where, MapMessages.Message2990);
            this.piercing = (PiercingType)rd.ReadInteger(where, MapMessages.Message2989);
            this.TiltedPiercing = rd.ReadBool(where, MapMessages.Message4128);
            this.SupressTilt = rd.ReadBool(where, MapMessages.Message4129, false);
            this.FlattenAcc = rd.ReadReal(where, MapMessages.Message4130, 0);
            this.Marking = rd.ReadBool(where, MapMessages.Message4131, false);

            this.Stop = rd.ReadBool(where, MapMessages.Message4132, false);
            this.ConditionalStop = rd.ReadBool(where, MapMessages.Message4133, false);
            this.StopMessage = rd.ReadString(where, MapMessages.Message4134, MapMessages.Message50);
            this.StopPos = new Point3d(
                rd.ReadReal(where, MapMessages.Message4143, 0),
                rd.ReadReal(where, MapMessages.Message4144, 0),
                rd.ReadReal(where, MapMessages.Message4145, 0));
            // A missing compensation value is read as -1 cast to the enum.
            this.Compensation = (Compensation)rd.ReadInteger(where, MapMessages.Message4135,-1);
            this.ToolDiameter = rd.ReadReal(where, MapMessages.Message4136, -1);
            this.DeltaKerf = rd.ReadReal(where, MapMessages.Message4146, 0);
            this.ToggleStart = rd.ReadBool(where, MapMessages.Message4147, false);
            // A missing rapid height reads as 0, although a new operation starts at -1.
            this.RapidPos = rd.ReadReal(where, MapMessages.Message4172, 0);
            this.EndRapidPos = rd.ReadReal(where, MapMessages.Message4173, -1);
            this.Rapid = ReadRapidPoly(rd, where);
            if (rd.ReadBool(where, MapMessages.Message4148, false))
            {
                Point3d p = new Point3d(
                    rd.ReadReal(where, MapMessages.Message4149, 0),
                    rd.ReadReal(where, MapMessages.Message4150, 0),
                    rd.ReadReal(where, MapMessages.Message4151, 0));
                Vector3d v = new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4152, 0),
                    rd.ReadReal(where, MapMessages.Message4153, 0),
                    rd.ReadReal(where, MapMessages.Message4154, 1));
                MeasurePoint = new Point3DVec(p, v, Quality.None);
            }
            MeasureAttribute = rd.ReadString(where, MapMessages.Message4155, MapMessages.Message50);
            if (rd.ReadBool(where, MapMessages.Message4137, false))
            {
                Point3d p = new Point3d(
                    rd.ReadReal(where, MapMessages.Message4138, 0),
                    rd.ReadReal(where, MapMessages.Message4156, 0),
                    rd.ReadReal(where, MapMessages.Message4157, 0));
                Vector3d v = new Vector3d(
                    rd.ReadReal(where, MapMessages.Message4158, 0),
                    rd.ReadReal(where, MapMessages.Message4159, 0),
                    rd.ReadReal(where, MapMessages.Message4160, 1));

                DataPoint = new Point3DVec(p, v, Quality.None);
            }
            DataPointProbeDir = rd.ReadBool(where, MapMessages.MessageDataPointProbeDir, true);
            // The six-axis settings are only read when a tube axis is stored. Otherwise they keep
            // their current values.
            if (rd.ReadBool(where, MapMessages.Message4161, false))
            {
                TubeAxis = new Line3d(
                    rd.ReadReal(where, MapMessages.Message4162, 0),
                    rd.ReadReal(where, MapMessages.Message4163, 0),
                    rd.ReadReal(where, MapMessages.Message4164, 0),
                    rd.ReadReal(where, MapMessages.Message4165, 0),
                    rd.ReadReal(where, MapMessages.Message4166, 0),
                    rd.ReadReal(where, MapMessages.Message4167, 0));
                this.SixAxis = rd.ReadBool(where, MapMessages.Message4168, false);
                this.SixAxisRot = rd.ReadReal(where, MapMessages.Message4171, 0);

                this.SixAxisMinimizeTilt = rd.ReadBool(where, MapMessages.Message4169, false);
                this.SixAxisToCenter = rd.ReadBool(where, MapMessages.Message4170, false);
            }
        }
    }

}
