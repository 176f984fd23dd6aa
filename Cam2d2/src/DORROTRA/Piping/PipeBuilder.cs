/*
 * Builds a network of knots (sized cross-sections at 3D points) joined by connections, and turns
 * each connection into a strip of 3D quadrilaterals. The strips can then be unfolded into flat
 * sheet regions with bend lines, or written out as a triangle-mesh script. PipeBuilder owns the
 * knot and connection lists, so AddKnot, AddJunction and Connect must run before Unfold or
 * WritePOVRayScript read them. A QuadStrip keeps its quads and its intersection segments, each
 * segment tagged with the index of the quad it lies on. Clean keeps those indexes valid after
 * degenerate quads are dropped, and Unfold relies on them while it rotates quads flat.
 * StupidRegionNest then aligns each flat region and stacks the regions upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using ComponentModel = System.ComponentModel;

namespace DORROTRA.Piping
{
using static ad.ajm;


    public class PipeBuilder
    {
        /// <summary>
        /// Creates a free knot (last flag false) that is not yet attached to anything; it joins the
        /// network only when passed to Connect.
        /// </summary>
        public Knot AddKnot(Point3d pos, double xw, double yh, double xr, double yr)
        {
            Knot k = new Knot(pos.x, pos.y, pos.z, xw, yh, xr, yr, false);
            Knots.Add(k);
            return k;
        }
        public Knot AddJunction(Connection where, double param, double xw, double yh, double xr, double yr)
        {
            // The junction lies on the straight line between the connection's end points, at the
            // position Line3d.Eval gives for param. Any curved shape of the pipe is not taken into
            // account.
            var p = new Line3d(where.Start, where.End).Eval(param);
            // A junction knot is flagged true and keeps a reference to its host connection, which
            // also lists it in Junctions.
            Knot k = new Knot(p.x, p.y, p.z, xw, yh, xr, yr, true, where);
            where.Junctions.Add(k);
            Knots.Add(k);
            return k;
        }
        /// <summary>
        /// The connection is registered on both knots and on the builder, so either end can find
        /// it. Calling Connect twice for the same pair adds a second, separate connection.
        /// </summary>
        public Connection Connect(Knot start, Knot end, Vector3d upvector)
        {
            var conn = new Connection(this, start, end, upvector);
            start.Connections.Add(conn);
            end.Connections.Add(conn);
            Connections.Add(conn);
            return conn;
        }

        /// <summary>
        /// Each connection is unfolded and laid out on its own, then the regions are stacked; bend
        /// lines move with them so they stay on their pieces.
        /// </summary>
        public List<Region2d> Unfold(out List<Line2d> bendinglines)
        {
            var renest = new List<Region2d>();
            bendinglines = new List<Line2d>();
            // Each region sits 10% of its own height above the previous one. For example, heights
            // 50 and 30 place the second region at y=55 and leave ytop at 88.
            double ytop = 0.0;
            foreach (var conn in Connections)
            {
                var qs = conn.GetQuads(true);
                List<Line2d> conbends;
                var reg = qs.Unfold(out conbends);
                // Renest aligns this single region, turns it to landscape and moves its lower-left
                // corner to the origin, applying the same moves to conbends. That is why the later
                // shift by ytop alone stacks it correctly.
                StupidRegionNest.Renest(new List<Region2d> { reg }, conbends);
                reg.Translate(0, ytop);
                foreach (var bl in conbends)
                    bl.Translate(0, ytop);
                ytop += reg.Extents.Height * 1.1;
                renest.Add(reg);
                bendinglines.AddRange(conbends);
            }
            return renest;
        }

        /// <summary>
        /// Same result as the other overload; the bend lines are discarded.
        /// </summary>
        public List<Region2d> Unfold()
        {
            List<Line2d> bendlines;
            return Unfold(out bendlines);
        }

        int segsperquad = 12;
        /// <summary>
        /// The number of quadrilaterals that are used to approximate a 360 degree rotation.
        /// Values below 12 degrees will produce large errors.
        /// </summary>
        public int SegmentsPerQuadrant
        {
            get { return segsperquad; }
            // Values below 1 are raised to 1, so the count stays positive.
            set { segsperquad = Math.Max(value, 1); }
        }

        /// <summary>
        /// Kept in insertion order, and Unfold and the script writer emit connections in that
        /// order.
        /// </summary>
        List<Knot> Knots = new List<Knot>();
        List<Connection> Connections = new List<Connection>();


        /// <summary>
        /// Writes five header lines, then every connection's cleaned quads as triangles, to
        /// filename. The geometry is first scaled uniformly and then shifted by half its scaled
        /// extents.
        /// </summary>
        public void WritePOVRayScript(string filename)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            sb.AppendLine(efs());
            sb.AppendLine(eft());
            sb.AppendLine(efu());
            sb.AppendLine(efv());
            sb.AppendLine(efw());

            int oldsegs = SegmentsPerQuadrant;

            List<QuadStrip> qss = new List<QuadStrip>();
            var tot_extents = new Extents3d();
            foreach (var cn in Connections)
            {
                var qs = cn.GetQuads(true);
                qs.Clean();
                qss.Add(qs);
                tot_extents.Append(qs.Extents);
            }

            var mat = Matrix3d.Translate(-tot_extents.MinPoint.x, -tot_extents.MinPoint.y, -tot_extents.MinPoint.z);
            // The smallest ratio wins, so the largest side spans 100 units. With extents
            // 200×50×400, the ratios are 0.5, 2 and 0.25, so scalef is 0.25. A zero-thickness axis
            // gives an infinite ratio that Math.Min passes over.
            double scalef = Math.Min(100 / tot_extents.DX, Math.Min(100 / tot_extents.DY, 100 / tot_extents.DZ));
            mat *= Matrix3d.Scale(scalef, scalef, scalef);
            var extents = new Extents3d();
            foreach (var qs in qss)
            {
                qs.Transform(mat);
                extents.Append(qs.Extents);
            }

            // Uses the extents measured after scaling, so the shift is half of the scaled size on
            // each axis.
            mat = Matrix3d.Translate(-extents.DX / 2, -extents.DY / 2, -extents.DZ / 2);
            extents = new Extents3d();
            foreach (var qs in qss)
            {
                qs.Transform(mat);
                extents.Append(qs.Extents);
            }

            foreach (var qs in qss)
            {
                foreach (var q in qs.Quads)
                {
                    // Each quad is split along the diagonal from Point(0) to Point(2) into
                    // triangles 0-1-2 and 2-3-0, both written with the same line template.
                    sb.AppendLine(string.Format(efx(), q.Point(0).ToString(), q.Point(1).ToString(), q.Point(2).ToString()));
                    sb.AppendLine(string.Format(efx(), q.Point(2).ToString(), q.Point(3).ToString(), q.Point(0).ToString()));
                }
            }

            // Any existing file at that path is replaced.
            System.IO.File.WriteAllText(filename, sb.ToString());

            SegmentsPerQuadrant = oldsegs;
        }
    }
    class QuadStrip
    {
        List<Quad3d> quads = new List<Quad3d>();
        internal List<QuadStripIntersection> intersections = new List<QuadStripIntersection>();

        /// <summary>
        /// Quad i joins line i and line i+1, counted from startindex and wrapping round, so the
        /// strip closes on itself. With 4 lines and startindex 1, the pairs are (1,2), (2,3), (3,0)
        /// and (0,1). Quads of area 1e-6 or less are dropped, so a quad's index need not equal its
        /// line's index.
        /// </summary>
        public QuadStrip(List<Line3d> lines, int startindex)
        {
            var count = lines.Count;
            for (int i = 0; i < count; ++i)
            {
                var l0 = lines[(i + startindex) % count];
                var l1 = lines[(i + startindex + 1) % count];
                var q = new Quad3d(l0.Start, l1.Start, l1.End, l0.End);
                if (q.Area > 0.000001)
                    quads.Add(q);
            }

        }

        /// <summary>
        /// Every quad of this strip is tested against every non-degenerate quad of the other strip.
        /// Segments longer than 1e-9 are stored with this strip's quad index; the incoming strip is
        /// left unchanged.
        /// </summary>
        public void Intersect(QuadStrip incomming)
        {
            for (int i = 0; i < quads.Count; ++i)
            {
                var q = quads[i];
                for (int j = 0; j < incomming.quads.Count; j++)
                {
                    var iq = incomming.quads[j];
                    if (iq.Area < 0.000000001)
                        continue; // Skip null quads
                    var outline = new List<Line3d>();
                    if (Intersect3d.QuadQuad2(q, iq, outline))
                    {
                        foreach (var l in outline)
                        {
                            if (l.Length > 0.000000001)
                            {
                                var intersect = new QuadStripIntersection(l, i);
                                intersections.Add(intersect);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops quads of area 1e-9 or less and renumbers intersections to the new quad positions.
        /// Intersections whose quad was dropped are discarded, because their quad is no longer in
        /// the list when the table is rebuilt.
        /// </summary>
        public void Clean()
        {
            // Get all the intersections for each quad
            var quadholes = new Dictionary<Quad3d, List<QuadStripIntersection>>();
            foreach (var cint in intersections)
            {
                var quad = quads[cint.index];
                if (!quadholes.ContainsKey(quad))
                    quadholes[quad] = new List<QuadStripIntersection>();
                quadholes[quad].Add(cint);
            }

            // Remove degenerate quads
            var newquads = new List<Quad3d>();
            for (int i = 0; i < quads.Count; ++i)
            {
                var q = quads[i];
                if (q.Area>0.000000001)
                    newquads.Add(q);
            }
            quads = newquads;

            // Refill the intersection index table to correspond to the array
            // indices of the remaining quads
            var newinters = new List<QuadStripIntersection>();
            for (int i = 0; i < quads.Count; ++i)
            {
                var q = quads[i];
                List<QuadStripIntersection> inters;
                if (quadholes.TryGetValue(q, out inters))
                {
                    foreach (var inter in inters)
                    {
                        inter.index = i; 
                        newinters.Add(inter);
                    }
                }
            }
            intersections = newinters;
        }


        /// <summary>
        /// Rotates the strip flat one quad at a time, lays it in the XY plane, and returns the
        /// outline plus hole polygons. The edges where quads meet are returned as bend lines.
        /// </summary>
        public Region2d Unfold(out List<Line2d> bendlines)
        {
            Clean();


            var pa = new List<Line3d>();
            bendlines = new List<Line2d>();
            for (int i = 0; i < quads.Count; i++)
            {
                for (int j = i + 1; j < quads.Count; j++)
                {
                    var q0 = quads[i];
                    var q1 = quads[j];
                    var qn0 = q0.Normal;
                    var qn1 = q1.Normal;
                    var xn = qn1.Cross(qn0);
                    // Nearly parallel normals mean q1 already lies in q0's plane, so it gets no
                    // rotation and no bend line.
                    if (xn.Length < 0.000001) continue; // Doesnt mater
                    // The edge is copied with new points before the rotation below, so the
                    // rotation does not move the stored bend line.
                    pa.Add(new Line3d(new Point3d(q1.Point(0)), new Point3d(q1.Point(3))));
                    var pointtu = q1.Point(0);
                    var angle = qn0.Angle(qn1);
                    // The rotation turns q1's normal onto q0's, about an axis through q1.Point(0)
                    // along the normals' cross product. It is applied to q1 and every later quad
                    // together with their intersections, so the strip stays connected while it
                    // flattens.
                    var mat = Matrix3d.Rotate(pointtu, xn, angle);
                    for (int k = j; k < quads.Count; k++)
                        quads[k].Transform(mat);
                    foreach (var inter in intersections)
                    {
                        if (inter.index >= j)
                            inter.Transform(mat);
                    }
                }
            }

            // The frame uses the first quad's normal as Z, its edge from Point(0) to Point(3) as
            // Y, and their cross product as X. Inverting it maps that frame onto the world axes,
            // so the flattened quads lie in XY and z can be dropped.
            var orient = new Matrix3d();   // Works to make the face nearly parellel the ground
            var unified = quads[0].Normal;
            var uphill = quads[0].Point(3) - quads[0].Point(0);
            unified.Normalize();
            uphill.Normalize();
            var sideways = unified.Cross(uphill);
            sideways.Normalize();
            orient.ZAxis = unified;
            orient.YAxis = uphill;
            orient.XAxis = sideways;
            orient = orient.Inverse;

            foreach (var q in quads)
                q.Transform(orient);
            foreach (var inter in intersections)
                inter.Transform(orient);
            foreach (var p in pa)
            {
                p.Transform(orient);
                bendlines.Add(new Line2d(p.Start.x, p.Start.y, p.End.x, p.End.y));
            }

            // Hole polygons come first; the outer outline is appended last to the same region.
            var unalignedsheetmetal = ComputeHoles();
            unalignedsheetmetal.Add(ComputeOutline());

            return unalignedsheetmetal;
        }

        /// <summary>
        /// Walks Point(0) of each quad forward, then Point(1) and Point(2) of the last quad, then
        /// Point(3) of each quad backward. Three quads therefore give 3+2+3=8 vertices. An empty
        /// quad list throws at quads[Count-1].
        /// </summary>
        internal Poly2d ComputeOutline()
        {
            var poly = new Poly2d();
            foreach (var q in quads)
            {
                poly.Add(q.Point(0).x, q.Point(0).y);
            }
            var q1 = quads[quads.Count - 1];
            poly.Add(q1.Point(1).x, q1.Point(1).y);
            poly.Add(q1.Point(2).x, q1.Point(2).y);
            for (int i = quads.Count - 1; i >= 0; --i)
            {
                var q = quads[i];
                poly.Add(q.Point(3).x, q.Point(3).y);
            }
            poly.Closed = true;
            poly.Direction = Direction.CounterClockwise;
            return poly;
        }

        internal Region2d ComputeHoles()
        {
            var holejoin = new Join2d();
            foreach (var intersect in intersections)
            {
                // A zero bulge makes each arc a straight segment along the intersection line.
                var hole = new Arc2d(intersect.Start.x, intersect.Start.y, intersect.End.x, intersect.End.y, 0.0);
                holejoin.Add(hole);
            }

            // Segments are joined into polygons within a 1e-6 tolerance. Joined shapes no longer
            // than 0.1 are discarded, and the rest are set clockwise, opposite to the
            // counterclockwise outline.
            var ireg = holejoin.Compute(0.000001);
            var fireg = new Region2d();
            foreach (var poly in ireg.Polys)
            {
                if (poly.IsLongerThan(0.1))
                {
                    poly.Closed = true;
                    poly.Direction = Direction.Clockwise;
                    fireg.Add(poly);
                }
            }
            return fireg;
        }

        /// <summary>
        /// Quads are numbered from 1 in list order; every intersection is written with holecolor.
        /// </summary>
        internal void WriteToFile(System.IO.StreamWriter sw, int color, int holecolor)
        {
            int count = 1; ;
            foreach (var q in quads)
            {
                q.WriteAutoCADScript(sw, count);
                count += 1;
            }
            foreach (var inter in intersections)
            {
                inter.WriteAutoCADScript(sw, holecolor);
            }
        }

        public List<Quad3d> Quads { get { return quads; } }

        /// <summary>
        /// Rebuilt from the quads on every read, so it reflects any transforms applied since the
        /// last read.
        /// </summary>
        public Extents3d Extents
        {
            get
            {
                var extents = new Extents3d();
                foreach (var q in quads)
                {
                    extents.Append(q.Extents3);
                }
                return extents;
            }
        }

        public void Transform(Matrix3d mat)
        {
            foreach (var q in quads)
                q.Transform(mat);
        }
    }

    /// <summary>
    /// An intersection segment plus the index of the quad it lies on; Clean rewrites the index and
    /// Unfold uses it to choose which segments rotate.
    /// </summary>
    class QuadStripIntersection : Line3d
    {
        internal int index;
        public QuadStripIntersection(Line3d _line, int _index)
            : base(_line)
        {
            index = _index;
        }
        public override string ToString()
        {
            return index.ToString() + dkl() + base.ToString();
        }
    }

    public static class StupidRegionNest
    {
        /// <summary>
        /// Every region's rotations and moves are applied to the whole bendlines list. This matches
        /// callers like PipeBuilder.Unfold, which pass a single region. Portrait regions (width
        /// &lt; height) are turned 90° so the wider side lies along x.
        /// </summary>
        public static void Renest(List<Region2d> regs,List<Line2d> bendlines)
        {
            double ytop = 0.0;
            foreach (var reg in regs)
            {
                AlignRegion(reg, bendlines);
                var extents = reg.Extents;
                if (extents.Width < extents.Height)
                {
                    reg.Rotate(Math.PI / 2);
                    foreach (var bl in bendlines)
                        bl.Rotate(Math.PI / 2);
                    extents = reg.Extents;
                }
                // Moves the region's left edge to x=0 and its bottom to ytop, then stacks the next
                // region 10% of this height higher.
                reg.Translate(-extents.Left, ytop - extents.Bottom);
                foreach (var bl in bendlines)
                    bl.Translate(-extents.Left, ytop - extents.Bottom);
                ytop += extents.Height * 1.1;
            }
        }

        private static void AlignRegion(Region2d reg, List<Line2d> bendlines)
        {
            var pts = new List<Point2d>();
            foreach (var poly in reg)
                foreach (var p in poly.Points)
                    pts.Add(new Point2d(p.x, p.y));
            // Calc.AlignBox supplies an angle from all polygon vertices, and the bend lines get
            // the same rotation so they stay on the region.
            var rot = Calc.AlignBox(pts);
            reg.Rotate(rot);
            foreach (var bl in bendlines)
                bl.Rotate(rot);
        }
    }
}
