/*
 * A partial command class that holds 3D polygon and line geometry helpers together with
 * interactive test commands for a CAD host. SplitQuad recursively cuts a closed planar polygon
 * along open polylines whose ends lie on its boundary; JoinLines and Join chain loose segments
 * into such polylines, and CollectQuads gathers the intersection segments between quads.
 * Triangulate uses ArbitraryAxis to map a planar 3D polygon into its own flat frame, triangulate
 * it and lift the triangles back, and WriteScript relies on it for solid output. The commands
 * prompt for a selection and then act on it: hole centering over a part level tree, level sort
 * display, G-code text output, and a column-by-column stacking nest driven by NestSheet, Nest and
 * ResolveOverlap.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using MPR;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        Random rnd = new();
        System.Text.Encoding enc = System.Text.Encoding.Default;

        static List<LinkListNode<Entity>> tents = new();

        private double acc = 0.000001;

        /// <summary>
        /// Pairs one arc block with its programmed feed, an entry feed, a cap on the entry feed and
        /// an acceleration; the constructor starts both entry values at zero.
        /// </summary>
        private class CNCSeg
        {
            public Arc2d block;
            public double feed;
            public double maxentryfeed, entryfeed;
            public double acc;

            public CNCSeg(Arc2d a, double f, double acceleration)
            {
                block = a;
                feed = f;
                maxentryfeed = 0;
                entryfeed = 0;
                acc = acceleration;
            }

            public override string ToString()
            {
                // The "Max" figure has the form v² = v0² + 2·a·s, with 2a fixed at 4000 rather
                // than taken from the acc field; for example, entry 30 over a length of 1 gives
                // sqrt(900 + 4000) = 70.
                return $"Feed: {feed} Entry: {entryfeed} Max: {Math.Sqrt((entryfeed * entryfeed) + (4000 * block.Length))}";
            }
        }

        private class NFPMEdge
        {
            public Arc2d edge;
            public double ang1, ang2;

            public NFPMEdge(Arc2d edge)
            {
                this.edge = edge;
                // Rotating each tangent back a quarter turn turns it into the edge normal at the
                // start and end. For anticlockwise arcs the two values are swapped, so ang1 holds
                // the end normal.
                ang1 = edge.StartTangent - Calc.HALF_PI;
                ang2 = edge.EndTangent - Calc.HALF_PI;
                if (edge.Direction == Direction.Anticlockwise)
                {
                    Calc.Swap(ref ang1, ref ang2);
                }
            }
        }

        private class NFPMVertex
        {
            public Point2d vertex;
            public Arc2d prev, next;
            public double ang1, ang2;
            public bool reflex;

            public NFPMVertex(Arc2d prev, Arc2d next)
            {
                this.vertex = prev.End;
                this.prev = prev;
                this.next = next;

                this.ang1 = prev.EndTangent;
                this.ang2 = next.StartTangent;

                // The corner is measured as the anticlockwise turn from the reversed incoming
                // tangent to the outgoing tangent. For a straight run, with both tangents at 0,
                // this gives exactly π.
                double angle = Calc.AngularDifferance(ang1 + Calc.PI, ang2, Direction.Anticlockwise);

                if (prev.Linear && next.Linear)
                {
                    // Two straight edges count as reflex only when the turn is strictly below π,
                    // so a collinear joint is not reflex.
                    this.reflex = angle < Calc.PI;
                }
                else
                {
                    // When an arc is involved, the 1e-6 allowance makes a tangent-continuous joint
                    // (turn exactly π) count as reflex.
                    this.reflex = angle < Calc.PI + 0.000001;
                }


                // The reflex test is done on the raw tangents first. Only afterwards are both
                // angles turned into normals, matching NFPMEdge.
                ang1 -= Calc.HALF_PI;
                ang2 -= Calc.HALF_PI;
            }
        }
        /// <summary>
        /// Looks for the first polyline in pls whose two end points both touch q. It removes that
        /// polyline from pls, cuts q into two closed polygons along it, and recurses on each piece
        /// with the shrunken list. Polygons that no polyline touches go to res unchanged, and
        /// polygons without a valid plane are dropped. Because pls is consumed, a polyline that is
        /// used for one cut is not offered to the other pieces.
        /// </summary>
        private static void SplitQuad(Poly3d q, List<Poly3d> pls, List<Poly3d> res)
        {
            if (!q.HasValidPlane())
            {
                return;
            }

            int found1, found2, index, i;
            Poly3d sub;
            Poly3d pi0, pi1;
            found1 = -1;
            found2 = -1;
            index = -1;
            for (i = 0; i < pls.Count; i++)
            {
                found1 = -1;
                found2 = -1;
                Point3d pt1 = pls[i][0];
                Point3d pt2 = pls[i][pls[i].NodeCount - 1];
                for (int j = 0; j < q.NodeCount; j++)
                {
                    // Segments shorter than 0.01 are skipped, so a repeated vertex cannot be
                    // picked as the match point.
                    if (q.Segment(j).Length < 0.01)
                    {

                        continue;
                    }

                    // The first pass prefers vertex hits within 0.01. Only the first matching
                    // index is kept for each end.
                    if (found1 < 0 && q[j].Distance(pt1) < 0.01)
                    {
                        found1 = j;
                    }

                    if (found2 < 0 && q[j].Distance(pt2) < 0.01)
                    {
                        found2 = j;
                    }
                }

                // The second pass catches ends that land inside an edge rather than on a vertex.
                // It runs only for ends that the vertex pass left unmatched, and it records that
                // segment's index.
                for (int j = 0; j < q.NodeCount; j++)
                {
                    Line3d edge = q.Segment(j);
                    if (edge.Length < 0.01)
                    {
                        continue;
                    }
                    if (found1 < 0 && edge.Distance(pt1) < 0.01)
                    {
                        found1 = j;
                    }

                    if (found2 < 0 && edge.Distance(pt2) < 0.01)
                    {
                        found2 = j;
                    }
                }

                if (found1 >= 0 && found2 >= 0)
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
            {
                res.Add(q);
                return;
            }

            sub = pls[index];
            pls.RemoveAt(index);

            // When both ends fall on the same vertex or edge, the polyline is reversed if needed
            // so that it starts at the end nearer q[found1]. This keeps the first piece from
            // crossing itself.
            if (found1 == found2 && q[found1].Distance(sub[0]) > q[found1].Distance(sub[sub.NodeCount - 1]))
            {
                sub.Reverse();
            }

            // The first piece is q[found1], then the whole polyline, then the vertices of q from
            // found2+1 around to found1, exclusive. For a quad with found1 = 0 and found2 = 2 this
            // gives q0, the polyline, q3.
            pi0 = new Poly3d();
            int n = q.NodeCount;
            pi0.Add(new Point3d(q[found1]));
            for (int j = 0; j < sub.NodeCount; j++)
            {
                pi0.Add(new Point3d(sub[j]));
            }
            index = (found2 + 1) % n;
            while (index != found1)
            {
                pi0.Add(new Point3d(q[index]));
                index = (index + 1) % n;
            }

            pi1 = new Poly3d();
            // The second piece runs from q[found2], back along the reversed polyline, and then
            // through q from found1+1 up to found2. With found1 = 0 and found2 = 2 this is q2, the
            // reversed polyline, q1. When found1 equals found2, it is only the reversed polyline
            // closed on itself.
            if (found1 != found2)
            {
                pi1.Add(new Point3d(q[found2]));
            }

            for (int j = sub.NodeCount - 1; j >= 0; j--)
            {
                pi1.Add(new Point3d(sub[j]));
            }

            if (found1 != found2)
            {
                index = (found1 + 1) % n;
                while (index != found2)
                {
                    pi1.Add(new Point3d(q[index]));
                    index = (index + 1) % n;
                }
            }

            pi0.Closed = true;
            pi1.Closed = true;

            SplitQuad(pi0, pls, res);
            SplitQuad(pi1, pls, res);
        }
        /// <summary>
        /// Maps q, the two pieces and the cutting polyline into q's plane frame, cleans the pieces,
        /// sets them anticlockwise and test-triangulates both. If triangulation throws, the method
        /// draws the cut ends and edges e1 and e2, echoes their distances, and halts three times so
        /// the original shape and each piece can be inspected in turn.
        /// </summary>
        private void CheckValid(Poly3d pl1, Poly3d pl2, Poly3d q, Poly3d pl, int e1, int e2)
        {
            // ArbitraryAxis maps frame coordinates to world coordinates, so its inverse flattens
            // world points into q's plane.
            Matrix3d m = ArbitraryAxis(q.Plane.Normal).Inverse;
            Decompose2d decompose = new Decompose2d();

            Poly2d q2 = Poly3dto2d(m, q);
            Poly2d pi02 = Poly3dto2d(m, pl1);
            Poly2d pi12 = Poly3dto2d(m, pl2);
            Poly2d pres = Poly3dto2d(m, pl);

            q2.Closed = true;
            pi02.Closed = true;
            pi12.Closed = true;

            // These copies are taken before Clean so that the diagnostic drawing shows the pieces
            // exactly as SplitQuad built them.
            Poly2d pp1 = new Poly2d(pi02);
            Poly2d pp2 = new Poly2d(pi12);

            pi02.Clean();
            pi12.Clean();

            pi02.Direction = Direction.Anticlockwise;
            pi12.Direction = Direction.Anticlockwise;

            try
            {
                decompose.Triangulate(new Region2d(pi02));
                decompose.Triangulate(new Region2d(pi12));
            }
            catch
            {
                Point3d ps = pl[0];
                Point3d pe = pl[pl.NodeCount - 1];
                Line3d el1 = q.Segment(e1);
                Line3d el2 = q.Segment(e2);
                // The distances of the polyline ends from the edges they were matched to are
                // echoed with the edge indices, in the form "e1, e2: d1, d2".
                double d1 = el1.Distance(ps);
                double d2 = el2.Distance(pe);
                ps.Transform(m);
                pe.Transform(m);
                el1.Transform(m);
                el2.Transform(m);

                CadAPI.AddPoint(new Point2d(ps.x, ps.y), CadColor.Cyan);
                CadAPI.AddPoint(new Point2d(pe.x, pe.y), CadColor.Blue);
                CadAPI.AddLine(new Line2d(el1.Start.x, el1.Start.y, el1.End.x, el1.End.y), CadColor.Cyan);
                CadAPI.AddLine(new Line2d(el2.Start.x, el2.Start.y, el2.End.x, el2.End.y), CadColor.Blue);
                CadAPI.AddPoly(pres, CadColor.Magenta);

                CoreAPI.EchoLine(e1 + ", " + e2 + ": " + d1 + ", " + d2);

                CadAPI.AddPoly(q2, CadColor.Red);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                CoreAPI.Halt();

                CadAPI.AddPoly(pp1, CadColor.Yellow);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                CoreAPI.Halt();

                CadAPI.AddPoly(pp2, CadColor.Green);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                CoreAPI.Halt();
            }
        }
        /// <summary>
        /// Consumes the list: it seeds a chain with the first remaining line and lets Join grow it
        /// at both ends until nothing attaches, then repeats. A chain is kept only if its ends lie
        /// more than 0.01 apart, so closed loops are discarded. An empty input returns null rather
        /// than an empty list.
        /// </summary>
        private static List<Poly3d> JoinLines(List<Line3d> lines)
        {
            if (lines.Count <= 0)
            {
                return null;
            }

            List<Poly3d> polys = new List<Poly3d>();

            while (lines.Count > 0)
            {
                LinkList<Point3d> pl = new LinkList<Point3d>();
                pl.AddFirst(lines[0].Start);
                pl.AddLast(lines[0].End);
                lines.RemoveAt(0);

                Join(pl, lines);

                Poly3d pl2 = new Poly3d();
                foreach (Point3d p in pl)
                {
                    pl2.Add(p);
                }

                if (pl2.NodeCount > 1 && pl2[0].Distance(pl2[pl2.NodeCount - 1]) > 0.01)
                {
                    polys.Add(pl2);
                }
            }

            return polys;
        }

        /// <summary>
        /// On each pass this attaches the first line that has an end point within 0.01 of either
        /// chain end, checking the front before the back, and removes that line. It stops when a
        /// full pass finds nothing. For example, with chain A–B and a line D–A, the line's end A
        /// matches the front, so D is prepended.
        /// </summary>
        private static void Join(LinkList<Point3d> pts, List<Line3d> lines)
        {
            while (lines.Count > 0)
            {
                bool found = false;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (pts.First.Data.Distance(lines[i].Start) < 0.01)
                    {
                        pts.AddFirst(lines[i].End);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                    else if (pts.First.Data.Distance(lines[i].End) < 0.01)
                    {
                        pts.AddFirst(lines[i].Start);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                    else if (pts.Last.Data.Distance(lines[i].Start) < 0.01)
                    {
                        pts.AddLast(lines[i].End);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                    else if (pts.Last.Data.Distance(lines[i].End) < 0.01)
                    {
                        pts.AddLast(lines[i].Start);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// blines and tlines are parallel lists, and tlines must have at least as many entries as
        /// blines. Wherever line i and line i+1 (wrapping to the first) are more than 1e-6 apart in
        /// either list, a bridging line is inserted in both lists, tagged like line i. If only one
        /// list has a gap, the other gets a zero-length bridge, which keeps the indices aligned.
        /// </summary>
        private static void FillGaps(ref List<Line2d> blines, ref List<Line2d> tlines)
        {
            List<Line2d> tmpb = new List<Line2d>();
            List<Line2d> tmpt = new List<Line2d>();
            int count = blines.Count;
            for (int i = 0; i < count; i++)
            {
                if (blines[i].End.Distance(blines[(i + 1) % count].Start) > 0.000001 ||
                    tlines[i].End.Distance(tlines[(i + 1) % count].Start) > 0.000001)
                {
                    tmpb.Add(blines[i]);
                    tmpt.Add(tlines[i]);

                    Line2d lb = new Line2d(blines[i].End, blines[(i + 1) % count].Start);
                    Line2d lt = new Line2d(tlines[i].End, tlines[(i + 1) % count].Start);

                    lb.Tag = blines[i].Tag;
                    lt.Tag = tlines[i].Tag;

                    tmpb.Add(lb);
                    tmpt.Add(lt);
                }
                else
                {
                    tmpb.Add(blines[i]);
                    tmpt.Add(tlines[i]);
                }
            }

            blines = tmpb;
            tlines = tmpt;
        }
        /// <summary>
        /// Returns every other quad that crosses q along a segment at least 0.1 long, and appends
        /// each of those segments to lines in the same order. A segment whose two ends both lie
        /// within 0.1 of one of q's four edges is rejected, which drops quads that only meet q
        /// along an edge.
        /// </summary>
        private static List<Quad3d> CollectQuads(Quad3d q, List<Quad3d> quads, List<Line3d> lines)
        {
            List<Quad3d> ret = new List<Quad3d>();

            foreach (Quad3d t in quads)
            {
                if (q == t)
                {
                    continue;
                }

                Line3d l = new Line3d();

                if (!Intersect3d.QuadQuad(q, t, out l))
                {
                    continue;
                }

                if (l.Length < 0.1)
                {
                    continue;
                }


                bool valid = true;
                for (int i = 0; i < 4; i++)
                {
                    Line3d e = q.GetEdge(i);
                    if (e.Distance(l.Start) < 0.1 && e.Distance(l.End) < 0.1)
                    {
                        valid = false;
                        break;
                    }
                }

                if (valid)
                {
                    lines.Add(l);
                    ret.Add(t);
                }
            }
            return ret;
        }
        /// <summary>
        /// Treats L as a closed loop and trims each line against the next, with the last line
        /// wrapping to the first. If the parametric hit satisfies t ≥ 0 and p ≤ 1, the two lines
        /// meet there. Otherwise each line is cut where it crosses bisect[i], when that hit lies
        /// within it. Pairs for which the intersection call returns false are left as they are.
        /// bisect needs at least L.Count entries.
        /// </summary>
        private static void TrimLines(List<Line2d> L, List<Line2d> bisect)
        {
            for (int i = 0; i < L.Count; i++)
            {
                Line2d l0 = L[i];
                Line2d l1 = L[(i + 1) % L.Count];
                double t, p;
                if (Intersect2d.LineLineParametric(l0, l1, out t, out p, 0.000001))
                {
                    if (t >= 0 && p <= 1)
                    {
                        l0.End = l0.Eval(t);
                        l1.Start = l0.End;
                    }
                    else
                    {
                        if (Intersect2d.LineLineParametric(l0, bisect[i], out t, out p, 0.000001))
                        {
                            if (t >= 0 && t <= 1)
                            {
                                l0.End = l0.Eval(t);
                            }

                            if (Intersect2d.LineLineParametric(l1, bisect[i], out t, out p, 0.000001))
                            {
                                if (t >= 0 && t <= 1)
                                {
                                    l1.Start = l1.Eval(t);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes a color line for each polygon. The outline form lists the vertices between
        /// outline and endoutline. The solid form writes each triangle from Triangulate as box,
        /// three vertices and two blank lines. Points are written using their own text form. In
        /// solid mode, a polygon whose triangulation fails writes only its color line.
        /// </summary>
        private void WriteScript(StreamWriter fp, bool solid, List<Poly3d> quads, int color)
        {
            foreach (Poly3d q in quads)
            {
                fp.WriteLine($"color {color}");
                Point3d pl = q[0];
                if (!solid)
                {
                    fp.WriteLine("outline");
                    for (int j = 0; j < q.Points.Count; j++)
                    {
                        fp.WriteLine(q[j]);
                    }

                    fp.WriteLine("endoutline");
                }
                else
                {
                    List<Poly3d> tris = Triangulate(q);
                    foreach (Poly3d tri in tris)
                    {
                        fp.WriteLine("box");
                        fp.WriteLine(tri[0]);
                        fp.WriteLine(tri[1]);
                        fp.WriteLine(tri[2]);
                        fp.WriteLine();
                        fp.WriteLine();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the triangles of a planar 3D polygon, or an empty list when the plane is
        /// invalid.
        /// </summary>
        private static List<Poly3d> Triangulate(Poly3d t)
        {
            List<Poly3d> ret = new List<Poly3d>();

            if (!t.HasValidPlane())
            {
                return ret;
            }

            // m maps the plane frame to world coordinates and m2 maps world to the frame. In the
            // frame, the polygon's points share one z value.
            Matrix3d m = ArbitraryAxis(t.Plane.Normal);

            Matrix3d m2 = m.Inverse;

            double h = 0;

            Poly2d poly = new Poly2d();

            for (int j = 0; j < t.NodeCount; j++)
            {
                Point3d p = new Point3d(t.Points[j]);
                p.Transform(m2);
                // h keeps the frame z of the last vertex. For a planar polygon every vertex has
                // the same value, and all triangles are lifted back at that height.
                h = p.z;
                poly.Add(new Point2d(p.x, p.y));
            }

            poly.Closed = true;

            poly.Direction = Direction.Anticlockwise;

            poly.Clean();

            Decompose2d decompose = new Decompose2d();

            // Any exception from the decomposition is swallowed, so the caller receives whatever
            // triangles were built before the failure.
            try
            {
                List<Poly2d> triangles = decompose.Triangulate(new Region2d(poly)).Polys;
                foreach (Poly2d tri in triangles)
                {
                    Poly3d tripoly = new Poly3d();
                    foreach (Point2d p in tri.Points)
                    {
                        Point3d pp = new Point3d(p.x, p.y, h);
                        pp.Transform(m);
                        tripoly.Add(pp);
                    }

                    tripoly.Closed = true;

                    ret.Add(tripoly);
                }
            }
            catch
            {

            }

            return ret;
        }
        /// <summary>
        /// Builds a frame whose Z axis is nz itself; nz is not normalised here, so the result is
        /// orthonormal only for a unit nz. When nz is within 1/64 of the world Z axis in x and y, X
        /// comes from Y × N; otherwise it comes from Z × N. Y is N × X. For nz = (0,0,1) this gives
        /// X = (1,0,0) and Y = (0,1,0), the identity. For nz = (1,0,0) it gives X = (0,1,0) and Y =
        /// (0,0,1).
        /// </summary>
        public static Matrix3d ArbitraryAxis(Vector3d nz)
        {
            const double epsilon = 1.0 / 64.0;
            Vector3d vx;
            if (Math.Abs(nz.x) < epsilon && Math.Abs(nz.y) < epsilon)
            {
                vx = Vector3d.YAxis.Cross(nz);
            }
            else
            {
                vx = Vector3d.ZAxis.Cross(nz);
            }

            vx.Normalize();

            Vector3d vy = nz.Cross(vx);
            vy.Normalize();

            return new Matrix3d
            {
                XAxis = vx,
                YAxis = vy,
                ZAxis = nz
            };
        }

        /// <summary>
        /// z runs from 0 at the top face down to -thickness. Above -HeightTop the line is offset by
        /// the depth into the top chamfer times tan(AngleTop), and below -thickness+HeightBottom it
        /// uses the bottom chamfer in the same way. In between, a plain copy is returned. For
        /// example, HeightTop 2, a 45° angle in radians and z = 0 give d = 2 × 1 = 2, so the offset
        /// is -2.
        /// </summary>
        private static Line2d GetAtZ(Line2d l, ChamferInfo chamfer, double z, double thickness)
        {
            double ztop = -chamfer.HeightTop;
            double zbot = -thickness + chamfer.HeightBottom;
            if (z > ztop)
            {
                double d = (z - ztop) * Math.Tan(chamfer.AngleTop);
                return l.Offset(-d);
            }
            else if (z < zbot)
            {
                double d = (zbot - z) * Math.Tan(chamfer.AngleBottom);
                return l.Offset(-d);
            }

            return new Line2d(l);
        }
        private void TestBevel()
        {
            InputSelect input1 = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            InputResult result = input1.Activate();

            if (result != InputResult.OK)
            {
                return;
            }

            List<Point2d> pts = new List<Point2d>();

            Region2d reg = new Region2d();
            // The loop returns after its first entity, so only the first selected entity is
            // flattened at 0.1 and passed to the skeleton computation.
            foreach (LinkListNode<Entity> ent in input1.SelectedEntites)
            {
                Region2d r = ent.Data.ToRegion();
                r = r.Flatten(0.1, FlattenMode.Simple);
                reg.Add(r);
                SkeletonSweep.Compute(reg);
                return;
            }

            Poly2d poly = new Poly2d();
            foreach (Point2d p in ConvexHull2d.GrahamScan(pts))
            {
                poly.Add(p);
            }

            poly.Closed = true;
            poly.Clean(0.01);
            CadAPI.AddPoly(poly, CadColor.Red);
            SkeletonSweep.Compute(reg);
        }
        /// <summary>
        /// Echoes two identifiers for each selected part: its own Part guid, and the guid of that
        /// object's Part.
        /// </summary>
        private void GuidInfo()
        {
            InputSelect input = new InputSelect("Select guid", null, InputSelectStyle.UseExisting);

            input.Filter += delegate (Entity e)
            {
                return e is EntityPart;
            };

            InputResult ir2 = input.Activate();

            if (ir2 != InputResult.OK)
            {
                return;
            }

            foreach (LinkListNode<Entity> ee in input.SelectedEntites)
            {
                EntityPart ep = ee.Data as EntityPart;
                CoreAPI.EchoLine($"part guid: {ep.Part.guid}");
                CoreAPI.EchoLine($"partlevel guid: {ep.Part.Part.guid}");
            }
        }
        private void Simplify()
        {
            InputSelect input = new InputSelect("Select polygons to simplify", null, InputSelectStyle.UseExisting);

            input.Filter += delegate (Entity e)
            {
                return e is EntityPoly;
            };

            InputResult res = input.Activate();

            // Unlike the other commands, which need OK, this one stops only on Cancel.
            if (res == InputResult.Cancel)
            {
                return;
            }

            List<Poly2d> pls = new List<Poly2d>();

            foreach (LinkListNode<Entity> node in input.SelectedEntites)
            {
                pls.Add((node.Data as EntityPoly).Poly);
            }

            // The tolerance starts at 3 and is passed by reference, so the prompt can change it.
            int tolerance = 3;

            CoreAPI.GetInt(ref tolerance, "Set tolerance");
        }
        /// <summary>
        /// Writes one block per selected polygon, made of a fixed header, a G01 move to each vertex
        /// at three decimals with F500, and a fixed trailer. Non-polygon entities are skipped. The
        /// text goes to hej.nc in the current working directory and replaces any earlier file.
        /// </summary>
        private void TestJocke()
        {
            InputSelect input1 = new InputSelect("Select polygons to simplify", null, InputSelectStyle.UseExisting);
            InputResult result = input1.Activate();

            if (result != InputResult.OK)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (LinkListNode<Entity> ent in input1.SelectedEntites)
            {
                if (ent.Data is not EntityPoly ep)
                {
                    continue;
                }
                Poly2d poly = ep.Poly;
                sb.Append("M30.000000 30.000000 G01 G90 G17\r\n;\r\n");
                foreach (Point2d point in poly.Points)
                {
                    sb.Append("G01 X" + Format.RealToString(point.x, 3, true) + " Y" + Format.RealToString(point.y, 3, true) + " F500\r\n");
                }

                sb.Append("M10 I150\r\nM12 EC-100\r\n$ LG 0.000500 0.000300\r\n;\r\nM11\r\nM31\r\nM30.000000 5.000000 G01 G90 G17\r\n");
            }
            File.WriteAllText("hej.nc", sb.ToString());
        }
        private void TestCenterInHoles()
        {
            InputSelect input = new("Select guid", null, InputSelectStyle.UseExisting);

            input.Filter += delegate (Entity e)
            {
                return e is EntityPart;
            };

            InputResult result = input.Activate();

            if (result != InputResult.OK)
            {
                return;
            }

            List<Poly2d> pls = new List<Poly2d>();
            List<PartLevNode> parts = new();
            PartLevel level = new();

            foreach (LinkListNode<Entity> ent in input.SelectedEntites)
            {
                // If any entity is refused by the level builder, the whole command stops before
                // any part is moved.
                if (!level.Add(ent))
                {
                    return;
                }
            }
            level.Calc();
            level.CollectLevel(2);

            // Exceptions are swallowed here, so any parts that were already moved stay moved.
            try
            {
                CenterHoles(level.top.Parts);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks the part/hole tree depth-first. A hole that holds exactly one part and is roughly
        /// circular (factor 0.95) pulls that part toward its centre. A circular part is moved by
        /// the difference of the two centres; for example, a hole at (50,50) and a part at (48,51)
        /// give a move of (2,-1). Any other part moves by the offset from the centroid of its
        /// flattened convex hull, but only if the moved outline does not cross the hole. Every
        /// hole's parts are then visited, whether a move happened or not.
        /// </summary>
        private void CenterHoles(List<PartLevNode> parts)
        {
            foreach (PartLevNode p in parts)
            {
                foreach (HoleLevNode ho in p.Holes)
                {
                    if (ho.Parts.Count == 1 && ho.Geometry.IsCircular(out Circle2d h, 0.95))
                    {
                        if (ho.Parts[0].Geometry.IsCircular(out Circle2d p1, 0.95))
                        {
                            Vector2d v = h.Center - p1.Center;
                            ho.Parts[0].TranslateRecursive(v);
                        }
                        else
                        {
                            Vector2d v = h.Center - ConvexHull2d.GrahamScan(ho.Parts[0].Geometry.Flatten(0.1, FlattenMode.Simple)).Centroid;
                            Poly2d poly = new(ho.Parts[0].Geometry);
                            poly.Translate(v);
                            if (Intersect2d.PolyPoly(poly, ho.Geometry).Count <= 0)
                            {
                                ho.Parts[0].TranslateRecursive(v);
                            }
                        }
                    }
                    CenterHoles(ho.Parts);
                }
            }
        }

        /// <summary>
        /// Draws parts in red and holes in yellow depth-first, and halts after each one so the tree
        /// can be stepped through.
        /// </summary>
        private void PlotLevelsRecursive(List<PartLevNode> parts)
        {
            foreach (PartLevNode pl in parts)
            {
                CadAPI.AddPoly(pl.Geometry, CadColor.Red);
                CoreAPI.RedrawHalt();
                foreach (HoleLevNode ho in pl.Holes)
                {
                    CadAPI.AddPoly(ho.Geometry, CadColor.Yellow);
                    CoreAPI.RedrawHalt();

                    PlotLevelsRecursive(ho.Parts);
                }
            }
        }

        private void TestLevelSort()
        {
            InputSelect input = new InputSelect("Select guid", null, InputSelectStyle.UseExisting);

            input.Filter += delegate (Entity e)
            {
                return e is EntityPart;
            };

            InputResult res = input.Activate();

            if (res != InputResult.OK)
            {
                return;
            }

            Extents2d e2d = new();

            List<Region2d> pls = new();

            foreach (LinkListNode<Entity> node in input.SelectedEntites)
            {
                pls.Add((node.Data as EntityPart).ToRegion());
            }

            List<LevInfo> levels = new();

            int cnt = 0;

            // Every polygon of every selected part gets a running index that is unique across the
            // whole selection, not only within one part.
            for (int i = 0; i < pls.Count; i++)
            {
                for (int j = 0; j < pls[i].Count; j++)
                {
                    levels.Add(new LevInfo(pls[i][j], cnt++));
                }
            }

            LevSort.SortLevels(levels);

            foreach (LevInfo l in levels)
            {
                CadAPI.AddPoly(l.Pl, l.ghost ? CadColor.Yellow : CadColor.Red);
                string s = $"{l.Index}\r\n{l.Parent}\r\n";
                foreach (int a in l.Children)
                {
                    s += a + "\r\n";
                }

                // The label shows the level, index, parent and child indices, one per line, at the
                // polygon's start point with height 10. Ghost entries are drawn in yellow.
                CadAPI.AddText(l.Level + "\r\n" + s, l.Pl.Start, 10, CadColor.Red);
            }
        }

        private void NestTest()
        {
            InputSelect input = new InputSelect(LTF.Part, null, InputSelectStyle.UseExisting);

            InputResult res = input.Activate();

            if (res != InputResult.OK)
            {
                return;
            }
            // The box to fill is the combined extents of all selected parts.
            Extents2d e2d = new();

            foreach (LinkListNode<Entity> node in input.SelectedEntites)
            {
                e2d.Append(node.Data.ToRegion().Extents);
            }

            CadAPI.AddPoly(e2d.ToPoly(), CadColor.Red);

            input = new InputSelect(LTF.Poly, null, InputSelectStyle.UseExisting);
            res = input.Activate();
            if (res != InputResult.OK)
            {
                return;
            }

            Poly2d totalnest = new Poly2d();
            // Only the first polygon in the second selection is used as the shape to nest.
            foreach (LinkListNode<Entity> node in input.SelectedEntites)
            {
                if (node.Data is EntityPoly)
                {
                    totalnest = (node.Data as EntityPoly).Poly;
                    break;
                }
            }

            if (totalnest.EdgeCount <= 0)
            {
                return;
            }

            CadAPI.AddPoly(totalnest, CadColor.Yellow);

            Extents2d pl2 = totalnest.Extents;

            List<Poly2d> nests = new List<Poly2d>();

            // Moves the shape so that its bounding box corner sits at the box's bottom-left
            // corner.
            totalnest.Translate(e2d.BottomLeft - pl2.BottomLeft);

            while (NestSheet(ref totalnest, e2d, nests))
            {

            }
        }

        /// <summary>
        /// Fills one column at pl's current x position, and returns false once pl's right edge is
        /// beyond the box. A copy is pushed upward past the earlier placements and recorded while
        /// it still fits. When it rises above the box top, pl moves 1 unit right and the method
        /// returns true for the next column. Placements accumulate in nested across columns.
        /// </summary>
        bool NestSheet(ref Poly2d pl, Extents2d box, List<Poly2d> nested)
        {
            if (pl.Extents.Right > box.Right)
            {
                return false;
            }
            Poly2d nestpl = new Poly2d(pl);
            while (true)
            {
                if (nestpl.Extents.Top > box.Top)
                {
                    pl.Translate(1, 0);
                    return true;
                }

                // A freshly recorded copy still sits in nestpl, and its start point lies on the
                // copy just added to the list. The next Nest call therefore lifts it 0.1 above
                // that copy. A shape 10 units tall is stacked at heights 0, 10.1, 20.2 and so on.
                if (Nest(ref nestpl, nested, box))
                {
                    CadAPI.AddPoly(nestpl, CadColor.Green);
                    System.Windows.Forms.Application.DoEvents();
                    nested.Add(new Poly2d(nestpl));
                }
            }
        }

        /// <summary>
        /// Scans the placed polygons for one whose extents overlap and that either touches nestpl's
        /// start point within 0.01 or crosses it. When one is found, nestpl is lifted above it and
        /// the scan restarts from the beginning. It returns false only if the final position's top
        /// is above the box.
        /// </summary>
        bool Nest(ref Poly2d nestpl, List<Poly2d> nested, Extents2d box)
        {
            Extents2d nestpl2;
            while (true)
            {
                nestpl2 = nestpl.Extents;
                bool toohigh = false;
                foreach (Poly2d pl in nested)
                {
                    if (pl.Extents.Overlaps(nestpl2))
                    {
                        if (pl.Distance(nestpl.Start) < 0.01 || Intersect2d.PolyPoly(pl, nestpl).Count > 0)
                        {
                            ResolveOverlap(pl, ref nestpl);
                            toohigh = true;
                            break;
                        }
                    }
                }

                if (!toohigh)
                {
                    break;
                }
            }

            if (nestpl2.Top > box.Top)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves only vertically, so that nestpl's bottom sits 0.1 above pl's top. For example, pl
        /// top 20 and nestpl bottom 15 give a move of 5.1.
        /// </summary>
        void ResolveOverlap(Poly2d pl, ref Poly2d nestpl)
        {
            Extents2d pl2 = pl.Extents;
            Extents2d n2 = nestpl.Extents;
            nestpl.Translate(0, pl2.Top - n2.Bottom + 0.1);
        }

        internal partial class NFPEdge : Arc2d, IComparable
        {
            public NFPEdge twin;
            public NFPNode to;
            public bool visited;
            double angle;
            /// <summary>
            /// Copies the given arc through the base constructor, then sets angle through SetAngle.
            /// </summary>
            public NFPEdge(Arc2d s) : base(s)
            {
                SetAngle();
            }
        }
    }
}
