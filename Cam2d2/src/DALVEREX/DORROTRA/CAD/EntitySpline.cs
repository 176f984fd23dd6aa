/*
 * Represents a CAD spline as a list of nodes, each with a position and two optional control
 * points. Each pair of consecutive nodes forms a cubic Bezier segment, and a closed spline adds
 * one more segment from the last node back to the first. Edits such as Add, Closed, Stretch and
 * ReadFromXml call Uncache so DirectDraw rebuilds its cached path. They also call
 * UpdateControlPoints, which recomputes the control points from the positions of neighbouring
 * nodes. Grip IDs below the node count move nodes, and on open splines IDs n and n+1 steer the
 * start and end tangents.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

using DALVEREX.DORROTRA.CAD;
using System.Xml;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
    public class EntitySpline : Entity, IDrawingXmlIO
    {
        #region classes and enums
        /// <summary>
        /// c0 is the incoming handle used by the segment that ends at this node, and c1 is the
        /// outgoing handle. Either may be null, for example c0 of the first node of an open spline
        /// after UpdateControlPoints.
        /// </summary>
        public class BezierNode
        {
            public Point2d pos;
            public Point2d c0;
            public Point2d c1;
            public BezierNodeType type;
            public BezierNode(Point2d pos, Point2d c0, Point2d c1, BezierNodeType type)
            {
                this.pos = pos;
                this.c0 = c0;
                this.c1 = c1;
                this.type = type;
            }
            /// <summary>
            /// Builds new Point2d objects for the position and for each non-null handle, so the
            /// copy shares no point instances with n and can be moved independently, as
            /// SketchStretched requires.
            /// </summary>
            public BezierNode(BezierNode n)
            {
                pos = new Point2d(n.pos);
                if (n.c0 != null) { c0 = new Point2d(n.c0); }
                if (n.c1 != null) { c1 = new Point2d(n.c1); }
                type = n.type;
            }
            public void Translate(Vector2d v)
            {
                pos.Translate(v);
                if (c0 != null) { c0.Translate(v); }
                if (c1 != null) { c1.Translate(v); }
            }
            public void Transform(Matrix2d m)
            {
                pos.Transform(m);
                if (c0 != null) { c0.Transform(m); }
                if (c1 != null) { c1.Transform(m); }
            }
        }
        /// <summary>
        /// UpdateControlPoints checks the type only on the first and last nodes: Auto end handles
        /// are re-aimed at the neighbour, while Free end handles keep their direction and only get
        /// a new length.
        /// </summary>
        public enum BezierNodeType
        {
            Auto,
            Tangent,
            Free
        }
        #endregion

        #region Member Variables
        bool closed = false;
        /// <summary>
        /// Closing or opening changes which nodes have neighbours on both sides, so the setter
        /// drops the cached path and recomputes every handle.
        /// </summary>
        public bool Closed
        {
            get { return closed; }
            set {
                closed = value;
                Uncache();
                UpdateControlPoints();
            }
        }
        /// <summary>
        /// Code that edits this public list directly must then call Uncache and UpdateControlPoints
        /// itself, as Add does.
        /// </summary>
        public List<BezierNode> nodes = new List<BezierNode>();

        /// <summary>
        /// Built lazily by DirectDraw and set back to null by Uncache.
        /// </summary>
        Turtle.GFXPath cachedpath = null;
        #endregion

        #region Constructors and Factories
        public EntitySpline() { }
        /// <summary>
        /// Assigns the closed field rather than the property, so the copied handles are kept as
        /// they are and not recomputed.
        /// </summary>
        public EntitySpline(EntitySpline es) : base(es)
        {
            foreach (BezierNode b in es.nodes)
            {
                nodes.Add(new BezierNode(b));
            }
            closed = es.closed;
        }
        /// <summary>
        /// Node 0 gets c1 = P1 and node 1 gets c0 = P2, so the single segment pos0, c1, c0, pos1
        /// reproduces P0..P3 exactly. No UpdateControlPoints call follows, so these handles stay
        /// until the next edit.
        /// </summary>
        public EntitySpline(Bezier2d s)
        {
            nodes.Add(new BezierNode(s.P0, s.P0, s.P1, BezierNodeType.Auto));
            nodes.Add(new BezierNode(s.P3, s.P2, s.P3, BezierNodeType.Auto));
        }
        public EntitySpline(List<Point2d> pts)
        {
            CreateFromPoints(pts);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Segment i runs from node i-1 through its c1 and node i's c0 to node i. Three open nodes
        /// give 2 segments and three closed nodes give 3; with fewer than two nodes the open loop
        /// adds nothing.
        /// </summary>
        public List<Bezier2d> Bezier
        {
            get
            {
                List<Bezier2d> ret = new List<Bezier2d>();
                for (int i = 1; i < nodes.Count; i++)
                {
                    ret.Add(new Bezier2d(nodes[i - 1].pos, nodes[i - 1].c1, nodes[i].c0, nodes[i].pos));
                }
                int n = nodes.Count;
                if (Closed) { ret.Add(new Bezier2d(nodes[n - 1].pos, nodes[n - 1].c1, nodes[0].c0, nodes[0].pos)); }
                return ret;
            }
        }
        /// <summary>
        /// New nodes start with null handles, and UpdateControlPoints then fills every handle from
        /// the neighbouring positions.
        /// </summary>
        public void CreateFromPoints(List<Point2d> pts)
        {
            nodes.Clear();
            foreach (Point2d p in pts)
            {
                nodes.Add(new BezierNode(p, null, null, BezierNodeType.Auto));
            }
            UpdateControlPoints();
        }

        /// <summary>
        /// Returns a new Point2d, so changing the result does not move the node.
        /// </summary>
        public Point2d Start
        {
            get { return new Point2d(nodes[0].pos); }
        }
        public Point2d End
        {
            // A closed spline ends where it starts, so End reports the first node rather than the
            // last.
            get {
                if (Closed) { return Start; }
                else { return new Point2d(nodes[nodes.Count - 1].pos); }
            }
        }

        #endregion

        public void Add(Point2d pt)
        {
            nodes.Add(new BezierNode(pt, null, null, BezierNodeType.Auto));
            Uncache();
            UpdateControlPoints();
        }

        #region Rendering and Updating
        public override bool Regenerate(Turtle.Painter painter)
        {
            if (!base.Regenerate(painter))
            {
                return false;
            }
            return true;
        }

        public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
        {
            // The path is built once and reused until Uncache clears it; the visibility test runs
            // on its extents before any painter attributes are set.
            Regenerate(painter);
            if (cachedpath == null)
            {
                cachedpath = ToPath();
            }
            if (DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedpath.Extents))
            {
                SetDirectPainterAttribs(painter, regdata, drawmode);
                painter.DrawPathT(cachedpath);
            }
        }

        /// <summary>
        /// Emits the same segments as the Bezier property: a MoveTo to the first node, one BezierTo
        /// per segment, and for closed splines the wrap-around segment plus CloseSubPath. With
        /// fewer than two nodes it returns an empty path.
        /// </summary>
        public Turtle.GFXPath ToPath()
        {
            GFXPath path = new GFXPath();
            if (nodes.Count >= 2)
            {
                int n = nodes.Count;
                path.MoveTo(nodes[0].pos.x, nodes[0].pos.y);
                for (int i = 1; i < n; i++)
                {
                    BezierNode p = nodes[i - 1], n1 = nodes[i];
                    path.BezierTo(p.c1.x, p.c1.y, n1.c0.x, n1.c0.y, n1.pos.x, n1.pos.y);
                }
                if (Closed)
                {
                    path.BezierTo(nodes[n-1].c1.x, nodes[n-1].c1.y, nodes[0].c0.x, nodes[0].c0.y, nodes[0].pos.x, nodes[0].pos.y);
                    path.CloseSubPath();
                }
            }
            return path;
        }
        public override void Uncache()
        {
            base.Uncache();
            cachedpath = null;
        }

        #endregion

        /// <summary>
        /// Tangent grips sit behind the end nodes, mirrored through them. With Start (0,0) and c1
        /// at (2,0), grip0 is at (-2,0); with no c1, it lies opposite the second node at half that
        /// node's distance. ComputeStretchBezierFromGrips decodes these same IDs.
        /// </summary>
        public override void GetGripPoints(List<Grip> grips)
        {
            for (int i = 0; i < nodes.Count; i++) { grips.Add(new Grip(i, nodes[i].pos)); }
            int n = nodes.Count;
            if (!Closed)
            {
                Point2d grip0 = nodes[0].c1 != null ? Start.Polar(Start.Angle(nodes[0].c1) + Math.PI, Start.Distance(nodes[0].c1)) : Start.Polar(Start.Angle(nodes[1].pos) + Math.PI, Start.Distance(nodes[1].pos) * 0.5);
                Point2d grip1 = nodes[n-1].c0 != null ? End.Polar(End.Angle(nodes[n - 1].c0) + Math.PI, End.Distance(nodes[n - 1].c0)) : End.Polar(End.Angle(nodes[n - 2].pos) + Math.PI, End.Distance(nodes[n - 2].pos) * 0.5);
                grips.Add(new Grip(n, grip0));
                grips.Add(new Grip(n + 1, grip1));
            }
        }

        /// <summary>
        /// Moves positions and handles together without recomputing them, so the shape follows the
        /// matrix exactly.
        /// </summary>
        public override void Transform(Matrix2d matrix)
        {
            Uncache();
            foreach (BezierNode n in nodes)
            {
                n.Transform(matrix);
            }
        }

        /// <summary>
        /// Places the start handle along ang at half the distance to the second node; closed
        /// splines have no free start tangent, so the call does nothing there.
        /// </summary>
        public void SetStartTangent(double ang)
        {
            if (Closed) { return; }
            double dist = nodes[0].pos.Distance(nodes[1].pos);
            nodes[0].c1 = nodes[0].pos.Polar(ang, dist*0.5);
        }

        public void SetEndTangent(double ang)
        {
            if (Closed) { return; }
            int n = nodes.Count;
            double dist = nodes[n-1].pos.Distance(nodes[n-2].pos);
            nodes[n - 1].c0 = nodes[n - 1].pos.Polar(ang, dist * 0.5);
        }

        /// <summary>
        /// Clearing an Auto end handle first makes SetControlPoints aim it at the neighbour instead
        /// of keeping its old direction. On open splines the first node gets no prev and the last
        /// no next; on closed splines both wrap around, so every node is handled as interior.
        /// </summary>
        public void UpdateControlPoints()
        {
            if (nodes.Count < 2) { return; }
            if (nodes[0].type == BezierNodeType.Auto) { nodes[0].c1 = null; }
            if (nodes[nodes.Count - 1].type == BezierNodeType.Auto) { nodes[nodes.Count - 1].c0 = null; }
            for(int i=0; i<nodes.Count; i++)
            {
                Point2d prev=null;
                Point2d next=null;
                if (i> 0) { prev=nodes[i-1].pos; }
                else if (Closed){prev = nodes[nodes.Count-1].pos;}
                if (i < nodes.Count-1) { next = nodes[i + 1].pos; }
                else if (Closed) { next = nodes[0].pos; }
                SetControlPoints(nodes[i], prev, next);
            }
        }
        /// <summary>
        /// An end node gets a single handle at half the distance to its only neighbour, keeping its
        /// existing direction when one is set, and the other handle becomes null. An interior node
        /// gets two handles perpendicular to the direction from pos toward the point Calc.Bisect
        /// returns.
        /// </summary>
        private void SetControlPoints(BezierNode n, Point2d prev, Point2d next)
        {
            if (prev == null && next == null) { return; }
            if (prev == null)
            {
                n.c0 = null;
                if (n.c1 != null)
                {
                    n.c1 = n.pos.Polar(n.pos.Angle(n.c1), n.pos.Distance(next) * 0.50);
                }
                else
                {
                    n.c1 = n.pos.Polar(n.pos.Angle(next), n.pos.Distance(next) * 0.5);
                } 
                return;
            }
            if (next == null)
            {
                if (n.c0 != null)
                {
                    n.c0 = n.pos.Polar(n.pos.Angle(n.c0), n.pos.Distance(prev) * 0.5);
                }
                else
                {
                    n.c0 = n.pos.Polar(n.pos.Angle(prev), n.pos.Distance(prev) * 0.5);
                }
                n.c1 = null;
                return;
            }
           
            Point2d bi = Calc.Bisect(n.pos, prev, next);
            // Handle length is the distance to bi, capped at a quarter of the shorter neighbour
            // distance; with neighbours 4 and 8 away the cap is 1.
            double maxdist = Math.Min(n.pos.Distance(prev), n.pos.Distance(next))*0.25;
            double cdist = n.pos.Distance(bi);
            if (cdist > maxdist) { cdist = maxdist; }
           
            double angphi;
            double angtheta;
            // Swaps the two perpendicular offsets depending on whether the counterclockwise sweep
            // from prev's direction to next's exceeds pi, so the c0/c1 assignment follows the turn
            // direction at the node.
            if ( Calc.AngularDifferance(n.pos.Angle(prev), n.pos.Angle(next), Direction.CounterClockwise) > Math.PI) 
            {
                angphi = -Math.PI/2;
                angtheta = Math.PI/2;
            }
            else
            {
                angphi = Math.PI / 2;
                angtheta = -Math.PI / 2;
            }
            n.c0 = n.pos.Polar(n.pos.Angle(bi)+angtheta, cdist);
            n.c1 = n.pos.Polar(n.pos.Angle(bi)+angphi, cdist);

        }
        public override Entity Copy()
        {
            return new EntitySpline(this);
        }
        /// <summary>
        /// Union of each segment's extents; with no segments the freshly constructed Extents2d is
        /// returned unchanged.
        /// </summary>
        public override Extents2d Extents
        {
            get
            {
                Extents2d ext = new Extents2d();
                foreach (Bezier2d b in Bezier)
                {
                    ext.Append(b.Extents);
                }
                return ext;
            }
        }
        /// <summary>
        /// Keeps the nearest of the per-segment closest points, comparing squared distances; at
        /// least one segment must exist because pts[0] is read unconditionally.
        /// </summary>
        public Point2d ClosestPoint(Point2d from)
        {
            List<Bezier2d> pts=Bezier;
            Point2d ret = pts[0].ClosestPoint(from);
            double d = from.SquaredDistance(ret);
            for (int i = 1; i<pts.Count; i++){
                Point2d n = pts[i].ClosestPoint(from);
                double s = from.SquaredDistance(n);
                if (s < d)
                {
                    d = s;
                    ret = n;
                }
            }
            return ret;
        }
        /// <summary>
        /// Mutates and returns the same list s. A tangent grip's dragged position is mirrored
        /// through the node, since the grip sits behind it, and the handle length is set to half
        /// the neighbour distance. The node then becomes Free so UpdateControlPoints keeps that
        /// direction.
        /// </summary>
        public static List<BezierNode> ComputeStretchBezierFromGrips(List<BezierNode> s, List<Grip> grips, Vector2d stretch)
        {
            for (int j = 0; j<grips.Count; j++)
            {
                int i = grips[j].ID;
                if (i == s.Count)               //first tangent
                {
                    Point2d curpos = new Point2d(grips[j].x, grips[j].y);
                    curpos.Translate(stretch);
                    double dist = s[0].pos.Distance(s[1].pos) * 0.5;
                    s[0].c1 = s[0].pos.Polar(s[0].pos.Angle(curpos) + Math.PI, dist);
                    s[0].type = BezierNodeType.Free;
                }
                else if ( i == s.Count + 1)         //second tangent
                {
                    Point2d curpos = new Point2d(grips[j].x, grips[j].y);
                    curpos.Translate(stretch);
                    int n = s.Count;
                    double dist = s[n-1].pos.Distance(s[n-2].pos)*0.5;
                    s[n-1].c0 = s[n-1].pos.Polar(s[n-1].pos.Angle(curpos)+Math.PI, dist);
                    s[n - 1].type = BezierNodeType.Free;
                }
                else
                {
                    s[i].Translate(stretch);
                    // A moved end node reverts to Auto, so its handle is re-aimed at the neighbour
                    // rather than keeping a dragged tangent.
                    if (i == 0 || i==s.Count-1) { s[i].type=BezierNodeType.Auto; }
                }
            }
            return s;
        }

        /// <summary>
        /// Stretches a copy so the entity itself is untouched during the preview. When a single
        /// tangent grip is dragged, it also draws a line from the dragged grip position to the
        /// start or end point.
        /// </summary>
        public override void  SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            EntitySpline p = new EntitySpline(this);
            p.nodes = ComputeStretchBezierFromGrips(p.nodes, grips, stretch);
            p.UpdateControlPoints();
            p.UndefineBasicProperties();
            p.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            if (grips.Count == 1)
            {
                int i = grips[0].ID;
                if (i == p.nodes.Count) 
                {
                    s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
                    Point2d newp = new Point2d(grips[0].x, grips[0].y);
                    newp.Translate(stretch);
                    s.DrawWorldLine(newp, p.Start);
                }
                else if (i == p.nodes.Count + 1)
                {
                    s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
                    Point2d newp = new Point2d(grips[0].x, grips[0].y);
                    newp.Translate(stretch);
                    s.DrawWorldLine(newp, p.End);
                }
            }
        }

        /// <summary>
        /// Applies the same grip edits to its own nodes, then rederives all handles that are not
        /// fixed by Free end nodes.
        /// </summary>
        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            Uncache();
            nodes = ComputeStretchBezierFromGrips(nodes, grips, stretch);
            UpdateControlPoints();
        }

        public override Region2d ToRegion(double tolerance)
        {
            Region2d r = new Region2d();
            r.Add(ToPoly(tolerance));
            return r;
        }

        /// <summary>
        /// Approximates each segment with arcs within tolerance and appends them in segment order;
        /// Closed is copied onto the polyline.
        /// </summary>
        public Poly2d ToPoly(double tolerance)
        {
            Poly2d p = new Poly2d();
            foreach (Bezier2d b in Bezier)
            {
                p.Add(b.ArcFit(tolerance), false);
            }
            if (Closed) { p.Closed = true; }
            return p;
        }
        public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
        {
            switch (type)
            {
                case ObjectSnapType.EndPoint:
                    // Ties go to Start; on a closed spline Start and End coincide.
                    if (pickpoint.Distance(Start) <= pickpoint.Distance(End))
                    {
                        result = Start;
                    }
                    else { result = End; }
                    return true;
                case ObjectSnapType.Intersection:
                    return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
                case ObjectSnapType.MidPoint:
                    // Takes the midpoint of a 0.01-tolerance polyline approximation and projects
                    // it back onto the curve.
                    Poly2d pl = ToPoly(0.01);
                    result = ClosestPoint(pl.Midpoint());
                    return true;
                case ObjectSnapType.Nearest:
                    result = ClosestPoint(pickpoint);
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Collects tangents from every segment with a 0.001 tolerance, so a point at a node shared
        /// by two segments can yield entries from both.
        /// </summary>
        public override List<double> GetTangentAtPoint(Point2d pt)
        {
            List<Bezier2d> pl = Bezier;
            List<double> ret = new List<double>();
            foreach (Bezier2d b in pl)
            {
                ret.AddRange(b.TangentsAt(pt, 0.001));
            }
            return ret;
        }
        
        public override void WriteInfo()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.WriteInfoLine(LTF.Spline.ToUpper());
            base.WriteInfo();
            CoreAPI.WriteInfoLine(LTF.Start + ": " + Format.PointToString(drw, nodes[0].pos, false));
            // Prints the last node's position even for closed splines, unlike the End property,
            // and measures length on a 0.0001-tolerance polyline.
            CoreAPI.WriteInfoLine(LTF.End + ": " + Format.PointToString(drw, nodes[nodes.Count-1].pos, false));
            CoreAPI.WriteInfoLine(LTF.Length + ": " + Format.DistToString(drw, ToPoly(0.0001).Length, false, true));

        }

        #region Serialization
        
        /// <summary>
        /// Keys are suffixed with the node index, for example SPX0 and SPX1. Handle keys are
        /// omitted when the handle is null, which ReadFromXml detects with HasKey. A spline with no
        /// nodes writes no spline keys at all.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            if (nodes.Count > 0)
            {
                wd.WriteInteger(where, "SplineCount", nodes.Count);
                for (int i = 0; i < nodes.Count; i++)
                {
                    wd.WriteInteger(where, "SBType" + i.ToString(), (int)nodes[i].type);
                    wd.WriteReal(where, "SPX" + i.ToString(), nodes[i].pos.x);
                    wd.WriteReal(where, "SPY" + i.ToString(), nodes[i].pos.y);
                    if (nodes[i].c0 != null)
                    {
                        wd.WriteReal(where, "SC0X" + i.ToString(), nodes[i].c0.x);
                        wd.WriteReal(where, "SC0Y" + i.ToString(), nodes[i].c0.y);
                    }
                    if (nodes[i].c1 != null)
                    {
                        wd.WriteReal(where, "SC1X" + i.ToString(), nodes[i].c1.x);
                        wd.WriteReal(where, "SC1Y" + i.ToString(), nodes[i].c1.y);
                    }
                }
                wd.WriteBool(where, "Closed", Closed);
            }
        }

        public override void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where)
        {
            base.ReadFromXml(rd, where);
            // With no SplineCount key the count defaults to 0, leaving an empty node list and the
            // closed flag unchanged.
            nodes.Clear();
            int n = rd.ReadInteger(where, "SplineCount", 0);
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    string nn = i.ToString();
                    BezierNodeType t = (BezierNodeType)rd.ReadInteger(where, "SBType" + nn);
                    Point2d pos = new Point2d(rd.ReadReal(where, "SPX" + nn), rd.ReadReal(where, "SPY" + nn));
                    Point2d c0 = null;
                    Point2d c1 = null;
                    if (rd.HasKey(where, "SC0X" + nn))
                    {
                        c0 = new Point2d(rd.ReadReal(where, "SC0X" + nn), rd.ReadReal(where, "SC0Y" + nn));

                    }
                    if (rd.HasKey(where, "SC1X" + nn))
                    {
                        c1 = new Point2d(rd.ReadReal(where, "SC1X" + nn), rd.ReadReal(where, "SC1Y" + nn));
                    }
                    nodes.Add(new BezierNode(pos, c0, c1, t));

                }
                // Set through the property after all nodes exist, which runs UpdateControlPoints.
                // Interior handles are therefore rederived from positions, and only the directions
                // of Free end handles survive from the file.
                Closed = rd.ReadBool(where, "Closed" , false);
            }
        }

        #endregion
    }
}
