/*
 * Wraps a 2D polyline (Poly2d) as a drawing entity and adapts it to the editor's attribute,
 * drawing, grip, stretch, offset, explode, XML and snap mechanisms. The entity owns its own Poly2d
 * copy, and a drawing path built from it is cached in cachedpolypath until Uncache clears it.
 * Every change to the geometry made here is followed by Uncache, so the next DirectDraw rebuilds
 * the path. Grips are numbered so that ComputeStretchPolyFromGrips can map them back onto edges.
 * Offset, explode and non-uniform transforms all produce new entities that receive this entity's
 * base properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class EntityPoly : Entity, IExplodable, IOffsettable, IDrawingXmlIO
    {
        private Poly2d poly;
        /// <summary>
        /// Path built lazily by DirectDraw; it stays null for polys with fewer than two nodes and
        /// is reset by Uncache.
        /// </summary>
        private GFXPath cachedpolypath;

        public EntityPoly()
        {
            poly = new Poly2d();
        }

        /// <summary>
        /// Copies the given poly, so later changes to the caller's Poly2d do not reach this entity.
        /// </summary>
        public EntityPoly(Poly2d ply)
        {
            poly = new Poly2d(ply);
        }

        public EntityPoly(EntityPoly pc)
            : base(pc)
        {
            poly = new Poly2d(pc.poly);
        }

        /// <summary>
        /// Exposes the owned poly directly; changes made through it do not clear cachedpolypath, so
        /// call Uncache afterwards.
        /// </summary>
        public Poly2d Poly => poly;

        public override void SetAttribute(string which, object value)
        {
            // For Reverse and Close the value argument is ignored; the poly is changed in place,
            // and Uncache forces the path to be rebuilt.
            if (which == AttribNames.Reverse)
            {
                poly.Reverse();
                Uncache();
            }
            else if (which == AttribNames.Close)
            {
                // Closing uses a tolerance of 1e-6.
                poly.TryClose(1e-6);
                Uncache();
            }
            else base.SetAttribute(which, value);
        }

        public override object GetAttribute(string which)
        {
            if (which == AttribNames.Start) return poly.Start;
            if (which == AttribNames.End) return poly.End;
            if (which == AttribNames.Closed) return poly.Closed;
            if (which == AttribNames.Area) return poly.Area;
            // Returns a bool rather than the Direction value.
            if (which == AttribNames.Clockwise) return poly.Direction == Direction.Clockwise;
            if (which == AttribNames.EdgeCount) return poly.EdgeCount;

            return base.GetAttribute(which);
        }

        public override void Uncache()
        {
            base.Uncache();
            cachedpolypath = null;
        }

        public override bool Regenerate(Painter painter)
        {
            if (!base.Regenerate(painter)) return false;
            return true;
        }

        public override void DirectDraw(Painter painter, RegenData regdata,
            DirectDrawMode drawmode, Drawing drw)
        {
            Regenerate(painter);

            int c = poly.NodeCount;
            // The path is rebuilt only when it has been cleared and there are at least two nodes
            // to connect.
            if (cachedpolypath == null && c >= 2) cachedpolypath = DirectDrawUtil.ToPath(poly);

            // Drawing is skipped when the path's extents fall outside the painter's view after
            // transformation.
            if (cachedpolypath != null && DirectDrawUtil.IsTransformedRectangleVisible(painter, cachedpolypath.Extents))
            {
                SetDirectPainterAttribs(painter, regdata, drawmode);
                painter.DrawPathT(cachedpolypath);
            }
        }

        public override void OnDoubleClick(LinkListNode<Entity> self)
        {
            CommandPolylineEditor.Apply(self);
        }

        /// <summary>
        /// Grip IDs follow a fixed scheme: the start is 0, and edge e has its midpoint at 2e+1
        /// (added only for arcs) and its end at 2e+2. Two arc edges give 0, 1, 2, 3, 4; two line
        /// edges give 0, 2, 4. The end grip of edge e is the same ID as the start of edge e+1.
        /// </summary>
        public override void GetGripPoints(List<Grip> grips)
        {
            if (poly.NodeCount <= 0) return;
            int count = poly.EdgeCount;
            int gripid = 1;
            grips.Add(new Grip(0, poly.Start.x, poly.Start.y));
            for (int i = 0; i < count; i++)
            {
                Arc2d arc = poly.Arc(i);
                var end = arc.End;
                if (!arc.Linear)
                {
                    var mid = arc.MidPoint;
                    grips.Add(new Grip(gripid, mid.X, mid.Y));
                }
                // The ID advances even when no midpoint grip was added, so the numbering never
                // depends on which edges are arcs.
                gripid++;
                grips.Add(new Grip(gripid++, end.X, end.Y));
            }
        }

        public override void Transform(Matrix2d matrix)
        {
            poly.Transform(matrix);
            Uncache();
        }

        public override Entity Copy()
        {
            return new EntityPoly(this);
        }

        public override Extents2d Extents => poly.Extents;

        /// <summary>
        /// Rebuilds one edge with some of its defining points moved: bit 1 moves the start, bit 2
        /// the midpoint and bit 4 the end. Only these three bits are used. A line is rebuilt from
        /// start and end with bulge 0, so its midpoint bit has no effect. An arc is rebuilt through
        /// the three points, so moving only the end gives an arc through the old start, the old
        /// midpoint and the new end.
        /// </summary>
        internal static Arc2d CreateStretchedPolyArc(Arc2d source, int stretchflags, Vector2d stretch)
        {
            stretchflags &= 7;
            Arc2d res;
            Point2d start = new Point2d(source.Start);
            Point2d mid = new Point2d(source.MidPoint);
            Point2d end = new Point2d(source.End);
            if ((stretchflags & 1) != 0) start.Translate(stretch);
            if ((stretchflags & 2) != 0) mid.Translate(stretch);
            if ((stretchflags & 4) != 0) end.Translate(stretch);
            if (source.Linear) res = new Arc2d(start, end, 0.0);
            else res = Arc2d.Create3p(start, mid, end);
            return res;
        }

        /// <summary>
        /// Walks the sorted grip IDs with a single cursor i alongside the edges, using the
        /// numbering from GetGripPoints. The first node is returned as a copy unchanged when the
        /// poly or the grip list is empty.
        /// </summary>
        public static Poly2d ComputeStretchPolyFromGrips(Poly2d poly, List<Grip> grips, Vector2d stretch)
        {
            if (poly.NodeCount <= 0 || grips.Count <= 0) return new Poly2d(poly);
            Poly2d newpoly = null;
            List<int> gripids = new List<int>();
            foreach (Grip g in grips) gripids.Add(g.ID);
            gripids.Sort();
            int edgecount = poly.EdgeCount;
            // A single-node poly has only grip 0, which moves its one point.
            if (edgecount == 0)
            {
                newpoly = new Poly2d(poly);
                if (gripids[0] == 0) newpoly[0].Translate(stretch);
                return newpoly;
            }
            newpoly = new Poly2d();
            int i = 0, count = gripids.Count;
            for (int e = 0; e < edgecount; e++)
            {
                int gridstart = e * 2;
                int gridmid = gridstart + 1;
                int gridend = gridstart + 2;
                Arc2d arc = poly.Arc(e);
                // Only edges whose ID range 2e..2e+2 reaches the next pending grip are rebuilt;
                // the others are added unchanged.
                if (i < count && gripids[i] <= gridend)
                {
                    int stretchflags = 0;
                    if (gripids[i] == gridstart)
                    {
                        stretchflags |= 1;
                        i++;
                    }
                    if (i < count && gripids[i] == gridmid)
                    {
                        stretchflags |= 2;
                        i++;
                    }
                    // The cursor is not advanced after an end match. The same ID then matches
                    // gridstart of the next edge, so a moved shared vertex moves both edges that
                    // meet there. For grips [2] on two edges, edge 0 gets flag 4 and edge 1 gets
                    // flag 1.
                    if (i < count && gripids[i] == gridend) stretchflags |= 4;
                    arc = CreateStretchedPolyArc(arc, stretchflags, stretch);
                }
                newpoly.Add(arc);
            }
            // Rebuilding a closed poly edge by edge leaves a last node that closes the loop. Pop
            // removes it and the Closed flag takes its place.
            if (poly.Closed && newpoly.NodeCount > 1)
            {
                newpoly.Pop();
                newpoly.Closed = true;
            }
            return newpoly;
        }

        /// <summary>
        /// Draws a preview on a copy with undefined basic properties and the stretched poly; this
        /// entity is not changed.
        /// </summary>
        public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
        {
            EntityPoly sketch = new EntityPoly(this);
            sketch.UndefineBasicProperties();
            sketch.poly = ComputeStretchPolyFromGrips(poly, grips, stretch);
            sketch.DirectDraw(s.GetPainter(),
                CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal,
                CoreAPI.CurrentDrawing);
        }

        public override void Stretch(List<Grip> grips, Vector2d stretch)
        {
            // The poly is replaced, so Uncache clears the cached path.
            poly = ComputeStretchPolyFromGrips(poly, grips, stretch);
            Uncache();
        }

        /// <summary>
        /// Tolerance is passed straight to Poly2d.ToRegion.
        /// </summary>
        public override Region2d ToRegion(double tolerance)
        {
            return poly.ToRegion(tolerance);
        }

        public override void WriteInfo()
        {
            // Throws if there is no current drawing, before anything is written.
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            CoreAPI.WriteInfoLine(LTF.Polyline.ToUpper());
            base.WriteInfo();
            CoreAPI.WriteInfoLine(LTF.EdgeCount + ": " + poly.EdgeCount);

            if (poly.Closed)
            {
                CoreAPI.WriteInfoLine(LTF.Closed);
                CoreAPI.WriteInfoLine(LTF.Circumference + ": " +
                    Format.DistToString(drw, poly.Length, false, true));
                UnitType areaunit = CoreAPI.CorrespondingAreaUnit(drw.Variables.LinearUnits);
                // Poly area is converted from square millimetres to the area unit matching the
                // drawing's linear unit.
                double area = UnitConverter.Convert(poly.Area, UnitType.SquareMillimeter, areaunit);
                CoreAPI.WriteInfoLine(LTF.Area + ": " +
                    Format.RealToString(area, drw.Variables.LinearPrecision, false) +
                    " " + UnitConverter.GetLogic(areaunit).Symbol);
            }
            else
            {
                CoreAPI.WriteInfoLine(LTF.NotClosed);
                CoreAPI.WriteInfoLine(LTF.Length + ": " +
                    Format.DistToString(drw, poly.Length, false, true));
                CoreAPI.WriteInfoLine(LTF.Start + ": " +
                    Format.PointToString(drw, poly.Start, false));
                CoreAPI.WriteInfoLine(LTF.End + ": " +
                    Format.PointToString(drw, poly.End, false));
            }
        }

        /// <summary>
        /// Each edge becomes its own line or arc entity with this entity's base properties. It is
        /// then passed through TransformConvert with the matrix, which puts it or its converted
        /// form into result. Always reports Done.
        /// </summary>
        public ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
        {
            for (int i = 0; i < poly.EdgeCount; i++)
            {
                Arc2d arc = poly.Arc(i);
                Entity e;
                if (arc.Linear) e = new EntityLine(new Line2d(arc.Start, arc.End));
                else e = new EntityArc(new Arc2d(arc.Start, arc.End, arc.Bulge));
                CopyBasePropertiesTo(e);
                e.TransformConvert(matrix, result);
            }
            return ActionBehaviour.Done;
        }

        /// <summary>
        /// Uniform matrices are handled by the base class. For others, arc edges are converted one
        /// by one through EntityArc. Line edges are transformed and then rejoined by Join2d with
        /// tolerance 0. Arcs and lines are therefore no longer joined into one poly.
        /// </summary>
        public override void TransformConvert(Matrix2d matrix, List<Entity> addto)
        {
            if (matrix.IsUniform())
            {
                base.TransformConvert(matrix, addto);
                return;
            }
            Join2d join = new Join2d();
            bool found = false;
            for (int i = 0; i < poly.EdgeCount; i++)
            {
                EntityArc ae = new EntityArc(poly.Arc(i));
                if (!ae.Arc.Linear)
                {
                    CopyBasePropertiesTo(ae);
                    ae.TransformConvert(matrix, addto);
                }
                else
                {
                    Line2d l = Line2d.CreateFromArc(ae.Arc);
                    l.Transform(matrix);
                    join.Add(l);
                    found = true;
                }
            }
            if (found)
            {
                Region2d reg = join.Compute(0.0);
                foreach (Poly2d p in reg.Polys)
                {
                    Entity entity;
                    // A joined chain with one edge becomes a plain line entity instead of a
                    // one-edge poly.
                    if (p.EdgeCount == 1) entity = new EntityLine(new Line2d(p.Start, p.End));
                    else entity = new EntityPoly(p);
                    CopyBasePropertiesTo(entity);
                    addto.Add(entity);
                }
            }
        }

        /// <summary>
        /// Decides which side of the poly the offset goes to. It finds the edge nearest to sidept,
        /// then offsets that edge by -0.01 and +0.01 and sees which copy is closer. It returns -1
        /// when the negative offset is nearer and 1 otherwise, and also 1 when the poly has no
        /// edges.
        /// </summary>
        private double GetOffsetSign(Point2d sidept)
        {
            double currentdist = double.MaxValue;
            Arc2d currenta = null;
            foreach (Arc2d a in poly)
            {
                double d = a.Distance(sidept);
                // Near a vertex, two adjacent edges are equally close (within 1e-6). The edge
                // whose midpoint is nearer to the point wins.
                if (currenta != null && Calc.Equals(d, currentdist, 1e-6))
                {
                    if (a.MidPoint.Distance(sidept) < currenta.MidPoint.Distance(sidept))
                    {
                        currentdist = d;
                        currenta = a;
                    }
                }
                else if (d < currentdist)
                {
                    currentdist = d;
                    currenta = a;
                }
            }
            if (currenta == null) return 1.0;
            Arc2d pa = currenta.Offset(-0.01);
            Arc2d na = currenta.Offset(0.01);
            if (pa.Distance(sidept) < na.Distance(sidept)) return -1.0;
            return 1.0;
        }

        private void AddVec(Point2d clp, Vector2d tandir)
        {
            CadAPI.AddLine(new Line2d(clp, clp + tandir), CadColor.Red);
        }

        /// <summary>
        /// Builds offset polys at dist on the side of sidepoint and adds one copy of this entity
        /// for each usable result. Returns true if at least one was added.
        /// </summary>
        public bool Offset(List<Entity> result, double dist, OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint)
        {
            Poly2d resultpoly = new Poly2d(poly);
            double chamfer = 0.0;
            OffsetGapType gt;
            if (mode == OffsetGapMode.Chamfer)
            {
                // Chamfer mode uses the offset distance itself, made positive, as the chamfer
                // size.
                chamfer = System.Math.Abs(dist);
                gt = OffsetGapType.Chamfer;
            }
            else if (mode == OffsetGapMode.Extend)
            {
                // Extend mode uses the chamfer gap type with a chamfer a thousand times the
                // distance (a dist of 2 gives 2000), so outer corners are extended until the edges
                // meet, as Multi Offset's Extend; Round fills them with arcs.
                chamfer = dist * 1000.0;
                gt = OffsetGapType.Chamfer;
            }
            else gt = OffsetGapType.Revolve;
            // The sign is applied after the chamfer size has been fixed, so only the offset
            // direction depends on the side point.
            dist *= GetOffsetSign(sidepoint);
            Region2d reg = new Region2d();
            // Holding Shift gives the single untrimmed offset poly; otherwise the trimmed region
            // is used, which may hold several polys.
            if (CoreAPI.IsShiftDown())
            {
                Poly2d p = Offset2d.GetUntrimmed(resultpoly, dist, chamfer,
                    gt == OffsetGapType.Revolve ? OffsetGapType.Revolve : OffsetGapType.Chamfer);
                if (p != null) reg.AddRaw(p);
            }
            else
            {
                Region2d r = Offset2d.GetTrimmed(resultpoly, dist, chamfer,
                    gt == OffsetGapType.Revolve ? OffsetGapType.Revolve : OffsetGapType.Chamfer);
                if (r != null) reg.Polys.AddRange(r);
            }
            bool found = false;
            foreach (Poly2d p in reg.Polys)
            {
                // Each result is cleaned with tolerance 1e-3. Polys no longer than 1e-6 afterwards
                // are dropped.
                p.Clean(1e-3);
                if (p.IsLongerThan(1e-6))
                {
                    // Copy keeps this entity's properties; only the geometry is swapped for the
                    // offset poly.
                    EntityPoly np = (Copy() as EntityPoly);
                    np.poly = p;
                    result.Add(np);
                    found = true;
                }
            }
            return found;
        }

        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            // An empty poly writes nothing at all, not even the base entity data.
            if (poly.NodeCount <= 0) return;
            base.WriteToXml(wd, ref where);
            wd.WriteBool(where, AttribNames.Closed, poly.Closed);
            double[] p = new double[poly.NodeCount * 2];
            double[] b = new double[poly.NodeCount];
            bool hasbulges = false; int i = 0;
            // Points are stored as interleaved x,y pairs. b[i >> 1] is read before i advances, so
            // node 0 gives b[0] and p[0..1], and node 1 gives b[1] and p[2..3].
            foreach (PolyPoint2d pp in poly.Points)
            {
                b[i >> 1] = pp.Bulge;
                p[i++] = pp.x;
                p[i++] = pp.y;
                if (System.Math.Abs(pp.Bulge) > 1e-6) hasbulges = true;
            }
            wd.WriteRealArray(where, AttribNames.Points, p);
            // Bulges are written only if some node's bulge exceeds 1e-6. When reading, a missing
            // array means every bulge is 0.
            if (hasbulges) wd.WriteRealArray(where, AttribNames.Bulges, b);
        }

        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            poly.Clear();
            // Closed is set before the points are read. When the Points array is absent, the poly
            // stays empty but keeps this flag.
            poly.Closed = rd.ReadBool(where, AttribNames.Closed);
            double[] p = rd.ReadRealArray(where, AttribNames.Points);
            if (p == null) return;
            double[] b = rd.ReadRealArray(where, AttribNames.Bulges);
            // An odd-length point array loses its last value through the integer division.
            int pc = p.Length / 2;
            // A bulge array whose length does not match the node count is logged as an error and
            // ignored, so every node is read with bulge 0.
            if (b != null && b.Length != pc)
            {
                rd.ErrorLog.Add(AttribNames.BadReferenceToArray);
                b = null;
            }
            for (int i = 0; i < pc; i++)
            {
                PolyPoint2d pp;
                if (b != null) pp = new PolyPoint2d(p[i * 2], p[i * 2 + 1], b[i]);
                else pp = new PolyPoint2d(p[i * 2], p[i * 2 + 1], 0.0);
                poly.AddRaw(pp);
            }
        }

        /// <summary>
        /// For lines, arcs, circles and other polys, only the segment of each entity nearest its
        /// own pick position is tested. The intersection routine is chosen by whether each segment
        /// is straight or curved.
        /// </summary>
        public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos,
            Point2d otherpickpos, List<Point2d> intpts)
        {
            if (otherent is EntityPoly || otherent is EntityArc || otherent is EntityLine || otherent is EntityCircle)
            {
                Poly2d otherpoly = otherent.ToPoly();
                int ourseg = poly.ClosestSegment(pickpos);
                int otherseg = otherpoly.ClosestSegment(otherpickpos);
                Arc2d ourarc = poly.Arc(ourseg);
                Arc2d otherarc = otherpoly.Arc(otherseg);
                List<Point2d> pts = null;
                if (ourarc.Linear && otherarc.Linear) pts = Intersect2d.LineLine(
                    Line2d.CreateFromArc(ourarc), Line2d.CreateFromArc(otherarc));
                else if (ourarc.Linear && !otherarc.Linear) pts = Intersect2d.CircleLine(otherarc, Line2d.CreateFromArc(ourarc));
                else if (!ourarc.Linear && otherarc.Linear) pts = Intersect2d.CircleLine(ourarc, Line2d.CreateFromArc(otherarc));
                else pts = Intersect2d.CircleCircle(ourarc, otherarc);
                if (pts != null && pts.Count > 0)
                {
                    intpts.AddRange(pts);
                    return true;
                }
                return false;
            }
            else return base.ResolveIntersectionSnap(otherent, pickpos, otherpickpos, intpts);
        }

        public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
        {
            return base.ResolveSnap(type, pickpoint, lastpoint, ref result);
        }

        /// <summary>
        /// Collects the parameter on every edge passing within 1e-4 of pt. A point at a vertex
        /// where two edges meet therefore yields two values.
        /// </summary>
        public override List<double> GetTangentAtPoint(Point2d pt)
        {
            List<double> result = new List<double>();
            double t = 0.0;
            foreach (Arc2d a in poly)
            {
                if (a.Distance(pt) < 1e-4)
                {
                    t = a.Param(pt);
                    result.Add(t);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the segment nearest clospt, as a new line or as the poly's arc. It returns null
        /// when the poly has no edges or the filter does not allow that kind of segment.
        /// </summary>
        public override Geometry2d GetPendingTangentObject(GetPointFlags filter, Point2d clospt)
        {
            if (poly.EdgeCount < 1) return null;
            int seg = poly.ClosestSegment(clospt);
            Arc2d ca = poly.Arc(seg);
            bool linear = ca.Linear;
            if (linear && filter.HasFlag(GetPointFlags.TanLinear))
                return new Line2d(ca.Start, ca.End);
            else if (!linear && filter.HasFlag(GetPointFlags.TanCircular))
                return ca;
            return null;
        }
    }
}
