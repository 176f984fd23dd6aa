/*
 * Builds a 3D mesh of beveled part outlines from their per-edge chamfer settings, writing the
 * meshes into a caller's entity list and into a lookup keyed by contour and edge. The plate
 * thickness is split into slabs at every chamfer break height. In each slab, GetAtZ offsets every
 * flattened edge chord at the slab's bottom and top. TrimLines and FillGaps join those chords into
 * closed outlines, and each chord pair becomes one side quad. The bottom and top outlines of all
 * parts are unioned, and BotTop3d turns their edges into 3D lines; IsConnected keeps only faces
 * touching those lines. Side quads that cross other quads are cut by Trim2 and triangulated. The
 * other quads are emitted whole, and finally cap solids are made from the outermost regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2
{
    public class BevelModelGenerator3
    {
        /// <summary>
        /// Each new Triangle or Quad goes to ents and to bevdict under the part index in pps and
        /// the edge index within that part. Directional chamfers have their heights set to zero
        /// while the grid heights are collected. When addbot is true, a base solid is also added.
        /// </summary>
        public static void BevelModelEye(List<PartPoly> pps, double thickness, List<devDept.Eyeshot.Entities.Entity> ents, Dictionary<int, Dictionary<int, List<devDept.Eyeshot.Entities.Entity>>> bevdict, bool addbot = false)
        {
            var colorBottom = Color.LightSeaGreen;
            var colorBase = Color.DimGray;
            var colorQuad1 = Color.GreenYellow;
            // Maps part index to one color per edge. Every entry is colorQuad1, and the faces of a
            // quad are colored by looking up its (part, edge) tag here.
            var chamferHeightTopDict = new Dictionary<int, List<Color>>();

            // Heights where the bevel profile can change slope, starting with the top face (0) and
            // bottom face (-thickness). Example: with thickness 10, HeightTop 2 and HeightBottom
            // 3, this collects {0, -10, -7, -2}, which sorts to {-10, -7, -2, 0} and gives three
            // slabs.
            List<double> gridstops = new List<double>();
            gridstops.Add(0);
            gridstops.Add(-thickness);
            Extents2d extents = new Extents2d();
            for (int i = 0; i < pps.Count; i++)
            {
                var pp = pps[i];
                extents.Append(pp.Extents);
                var list = new List<Color>();
                for (int j = 0; j < pp.EdgeCount; j++)
                {
                    var c = pp[j].Chamfer;
                    // The heights are zeroed before they are read, so a directional edge adds only
                    // 0 and -thickness here. Its offset is handled separately by GetAtZ across the
                    // full depth.
                    if (c.Directional)
                    {
                        c.HeightBottom = 0;
                        c.HeightTop = 0;
                    }
                    var zhb = c.HeightBottom;
                    var zht = c.HeightTop;
                    var zb = -thickness + zhb;
                    var zt = -zht;
                    gridstops.Add(zb);
                    gridstops.Add(zt);
                    list.Add(colorQuad1);
                }
                chamferHeightTopDict[i] = list;
            }
            gridstops.Sort();
            // Near-equal heights (within 1E-06) are merged, so coincident break heights from
            // different edges do not produce zero-height slabs.
            gridstops = Calc.Unique(gridstops, 1E-06);

            // rlast2 keeps the bottom region of the lowest slab and rlast the top region of the
            // highest slab; both are used for the cap solids after the loop.
            Region2d rlast2 = new Region2d();
            Region2d rlast = new Region2d();

            // Slab k spans from gridstops[k - 1] (its bottom) to gridstops[k] (its top). Both
            // lists are ascending, so the first slab is the lowest.
            for (int k = 1; k < gridstops.Count; k++)
            {
                var rb = new Region2d();
                var rt = new Region2d();
                var quads = new List<MyQuad>();
                var quadinfo = new List<Pair<int, int>>();
                for (int i = 0; i < pps.Count; i++)
                {
                    var pp = pps[i];
                    var blines = new List<Line2d>();
                    var tlines = new List<Line2d>();
                    var lb = new List<Line2d>(); //bisect lines
                    for (int j = 0; j < pp.EdgeCount; j++)
                    {
                        var chamfer = pp[j].Chamfer;
                        // The flattening tolerance is the radius divided by 1000, with a floor of
                        // 0.01. Example: radius 5 gives 0.005, raised to 0.01; radius 50 gives
                        // 0.05.
                        double tol = pp.Arc(j).Radius / 1000;
                        if (tol < .01) tol = .01;
                        var subarcs = pp.Arc(j).Flatten(tol, FlattenMode.Normal);
                        foreach (var arc in subarcs)
                        {
                            var l = new Line2d(arc.Start, arc.End);
                            // The same chord is offset at the slab bottom and at the slab top, so
                            // blines[n] and tlines[n] always describe one chord. The (part, edge)
                            // tag travels with the line through trimming and gap filling.
                            var lb1 = GetAtZ(l, chamfer, gridstops[k - 1], thickness);
                            var lt2 = GetAtZ(l, chamfer, gridstops[k], thickness);
                            lb1.Tag = new Pair<int, int>(i, j);
                            lt2.Tag = new Pair<int, int>(i, j);
                            blines.Add(lb1);
                            tlines.Add(lt2);
                            // One bisector is added per chord, so lb stays index-aligned with
                            // blines. Every chord of a flattened arc reuses the bisector of edge
                            // j's end corner.
                            lb.Add(CalcBisect(pp, j));
                        }
                    }

                    // Trimming runs only after the whole contour is collected, because the last
                    // chord is trimmed against the first. FillGaps then keeps the two lists the
                    // same length and aligned.
                    TrimLines(blines, lb);
                    TrimLines(tlines, lb);
                    FillGaps(ref blines, ref tlines);

                    var pb = new DALVEREX.Genamo.Poly2d();
                    var pt = new DALVEREX.Genamo.Poly2d();
                    foreach (var line in blines)
                    {
                        pb.Add(line);
                    }
                    foreach (var line in tlines)
                    {
                        pt.Add(line);
                    }

                    pb.Closed = true;
                    pt.Closed = true;

                    rt.Add(pt);
                    rb.Add(pb);

                    // The four corners are the bottom line in its own direction, then the top line
                    // reversed, so the quad's vertices run around its boundary rather than
                    // crossing over.
                    for (int i1 = 0; i1 < blines.Count; i1++)
                    {
                        var p1 = new DALVEREX.Genamo.Point3d(blines[i1].Start.x, blines[i1].Start.y, gridstops[k - 1]);
                        var p2 = new DALVEREX.Genamo.Point3d(blines[i1].End.x, blines[i1].End.y, gridstops[k - 1]);
                        var p3 = new DALVEREX.Genamo.Point3d(tlines[i1].End.x, tlines[i1].End.y, gridstops[k]);
                        var p4 = new DALVEREX.Genamo.Point3d(tlines[i1].Start.x, tlines[i1].Start.y, gridstops[k]);
                        var quad = new MyQuad(p1, p2, p3, p4);
                        quadinfo.Add(blines[i1].Tag as Pair<int, int>);
                        quads.Add(quad);
                    }
                }
                // The top outlines of all parts are merged. Each result has near-collinear
                // back-steps removed and is cleaned, and pieces of area 0.1 or less are dropped.
                var u2 = ClipperBoolean.Union(rt);
                rt.Clear();
                foreach (var poly in u2)
                {
                    poly.Closed = true;
                    RemoveDoubleLines(poly);
                    poly.Clean(.01);
                    if (poly.Area > 0.1)
                    {
                        rt.Add(poly);
                    }
                }
                var u3 = ClipperBoolean.Union(rb);
                rb.Clear();
                foreach (var poly in u3)
                {
                    poly.Closed = true;
                    RemoveDoubleLines(poly);
                    poly.Clean(.01);
                    if (poly.Area > 0.1)
                    {
                        rb.Add(poly);
                    }
                }
                if (k == 1)
                {
                    rlast2 = rb;
                }
                if (k == gridstops.Count - 1)
                {
                    rlast = rt;
                }
                // These lines are every edge of the merged bottom and top regions, lifted to the
                // slab's two heights. A side face is kept only if it touches one of them.
                var res = BotTop3d(rb, rt, gridstops[k - 1], gridstops[k]);

                // A 50 by 50 grid over the extents of all parts buckets the quads, so each quad is
                // tested only against quads whose XY extents overlap its own.
                var g = new GeometryGrid2d<MyQuad>(extents, 50, 50);
                foreach (var qu in quads)
                {
                    g.Add(qu);
                }
                for (int z = 0; z < quads.Count; z++)
                {
                    var cntridx = quadinfo[z].First;
                    var edgeidx = quadinfo[z].Second;
                    var clr = chamferHeightTopDict[cntridx][edgeidx];
                    var q1 = quads[z];
                    var lines = new List<Line3d>();
                    var qs = g.Collect(q1.Extents);
                    // CollectQuads fills lines with the segments where other quads cut through q1.
                    // When there are any, q1 is split along them and each piece is triangulated on
                    // its own.
                    var qss = CollectQuads(q1, qs, lines);
                    if (qss.Count > 0)
                    {
                        foreach (var i2 in Trim2(q1, lines))
                        {
                            if (IsConnected(i2, res))
                            {
                                foreach (var p in Triangulate(i2))
                                {
                                    var qns = new Triangle(p[0].x, p[0].y, p[0].z, p[1].x, p[1].y, p[1].z, p[2].x, p[2].y, p[2].z);
                                    qns.Color = clr;
                                    qns.ColorMethod = colorMethodType.byEntity;
                                    qns.EntityData = quadinfo[z];
                                    AddToDict(bevdict, qns, quadinfo[z].First, quadinfo[z].Second);
                                    if (qns.IsValid())
                                    {
                                        ents.Add(qns);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (IsConnected(new Poly3d(new Point3d[] { q1[0], q1[1], q1[2], q1[3] }), res))
                        {
                            Line3d l1 = new Line3d(q1[0], q1[3]);
                            Line3d l2 = new Line3d(q1[1], q1[2]);
                            bool isTri = false;
                            double t1 = 0, t2 = 0;
                            // l1 and l2 are the two side edges of the quad (bottom start to top
                            // start, and bottom end to top end). They cross strictly inside both
                            // when the chord's ends swap order between bottom and top. Either way
                            // the same Quad is built, and isTri only keeps it from being emitted
                            // twice.
                            if (l1.Length > .01 && l2.Length > .01 && Intersect3d.SegmentLineParametric(l1, l2, ref t1, ref t2) && t1 > 0 && t1 < 1.0 && t2 > 0 && t2 < 1.0)
                            {
                                var qns = new Quad(q1.Point(0).x, q1.Point(0).y, q1.Point(0).z, q1.Point(1).x, q1.Point(1).y, q1.Point(1).z, q1.Point(2).x, q1.Point(2).y, q1.Point(2).z, q1.Point(3).x, q1.Point(3).y, q1.Point(3).z);
                                // If the bottom edge has collapsed to a point (corners closer than
                                // 1E-6), the quad's normal is flipped.
                                if (q1.Point(0).Distance(q1.Point(1)) < 1E-6)
                                {
                                    qns.FlipNormal();
                                }
                                qns.Color = clr;
                                qns.ColorMethod = colorMethodType.byEntity;
                                qns.EntityData = new Pair<int, int>(cntridx, edgeidx);
                                AddToDict(bevdict, qns, cntridx, edgeidx);
                                if (qns.IsValid())
                                {
                                    ents.Add(qns);
                                }
                                isTri = true;
                            }
                            if (!isTri)
                            {
                                var qns = new Quad(q1.Point(0).x, q1.Point(0).y, q1.Point(0).z, q1.Point(1).x, q1.Point(1).y, q1.Point(1).z, q1.Point(2).x, q1.Point(2).y, q1.Point(2).z, q1.Point(3).x, q1.Point(3).y, q1.Point(3).z);
                                if (q1.Point(0).Distance(q1.Point(1)) < 1E-6)
                                {
                                    qns.FlipNormal();
                                }
                                qns.Color = clr;
                                qns.ColorMethod = colorMethodType.byEntity;
                                qns.EntityData = quadinfo[z];
                                AddToDict(bevdict, qns, quadinfo[z].First, quadinfo[z].Second);
                                if (qns.IsValid())
                                {
                                    ents.Add(qns);
                                }
                            }
                        }
                    }
                }
            }
            // The region at the highest grid height becomes a solid colored colorBottom.
            // CreateSolidNull may return null, in which case nothing is added.
            if (rlast.Count > 0)
            {
                var es = Eyeshot.CreateSolidNull(rlast);
                if (es != null)
                {
                    es.Color = colorBottom;
                    es.ColorMethod = colorMethodType.byEntity;
                    if (es.IsValid())
                    {
                        ents.Add(es);
                    }
                }
            }
            // The region at the lowest height gives a base solid, which is moved down by the
            // thickness.
            if (addbot && rlast2.Count > 0)
            {
                var es2 = Eyeshot.CreateSolidNull(rlast2);
                if (es2 != null)
                {
                    es2.Color = colorBase;
                    es2.ColorMethod = colorMethodType.byEntity;
                    es2.Translate(0, 0, -thickness);
                    if (es2.IsValid())
                    {
                        ents.Add(es2);
                    }
                }
            }

            DALVEREX.DORROTRA.CoreAPI.SetProgress(0);
        }
        /// <summary>
        /// Skips null or invalid entities, so bevdict holds the same entities the caller adds to
        /// ents. The inner dictionary and list are created the first time a part or edge is seen.
        /// </summary>
        private static void AddToDict(Dictionary<int, Dictionary<int, List<Entity>>> bevdict, Entity ent, int cntridx, int edgeidx)
        {
            if (ent == null || !ent.IsValid())
            {
                return;
            }
            if (!bevdict.ContainsKey(cntridx))
            {
                bevdict[cntridx] = new Dictionary<int, List<Entity>>();
            }
            if (!bevdict[cntridx].ContainsKey(edgeidx))
            {
                bevdict[cntridx][edgeidx] = new List<Entity>();
            }
            bevdict[cntridx][edgeidx].Add(ent);
        }
        /// <summary>
        /// For each edge, if the end of the next edge lies within 0.01 of the infinite line through
        /// this edge, the shared vertex is moved back to this edge's start. Example: for A-B-C with
        /// C on line AB, B becomes A, leaving a zero-length edge for the following Clean(.01) to
        /// remove. Back-tracking spikes collapse the same way.
        /// </summary>
        static void RemoveDoubleLines(Poly2d pl)
        {
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                var l1 = pl.Arc(i);
                var l2 = pl.Arc(i + 1);
                var line1 = new Line2d(l1.Start, l1.End);
                var line2 = new Line2d(l2.Start, l2.End);
                if (line1.DistanceInfinite(line2.End) < .01)
                {
                    pl[i + 1] = new PolyPoint2d(line1.Start);
                }
            }
        }
        /// <summary>
        /// Each region edge is treated as a straight segment from its start to its end point, with
        /// bottom edges at zb and top edges at zt.
        /// </summary>
        static List<DALVEREX.Genamo.Line3d> BotTop3d(Region2d rbot, Region2d rtop, double zb, double zt)
        {
            var res = new List<DALVEREX.Genamo.Line3d>();
            foreach (var pl in rbot)
            {
                foreach (var arc in pl)
                {
                    res.Add(new DALVEREX.Genamo.Line3d(new DALVEREX.Genamo.Point3d(arc.Start.x, arc.Start.y, zb), new DALVEREX.Genamo.Point3d(arc.End.x, arc.End.y, zb)));
                }
            }
            foreach (var pl in rtop)
            {
                foreach (var arc in pl)
                {
                    res.Add(new DALVEREX.Genamo.Line3d(new DALVEREX.Genamo.Point3d(arc.Start.x, arc.Start.y, zt), new DALVEREX.Genamo.Point3d(arc.End.x, arc.End.y, zt)));
                }
            }
            return res;
        }
        /// <summary>
        /// Returns a line from the corner vertex at the end of edge i toward the point Calc.Bisect
        /// gives for that corner, using the edge's start and the next edge's end. TrimLines uses it
        /// to cut a corner when the two offset lines do not meet properly.
        /// </summary>
        static DALVEREX.Genamo.Line2d CalcBisect(PartPoly pp, int i)
        {
            var arc1 = pp.Arc(i);
            var arc2 = pp.Arc(i + 1);
            var p = Calc.Bisect(arc1.End, arc1.Start, arc2.End);
            return new DALVEREX.Genamo.Line2d(arc1.End, p);
        }
        /// <summary>
        /// Edges of length 0.1 or less are ignored. The result is true as soon as any longer edge
        /// has its midpoint within 0.001 of any line, and false for an empty line list.
        /// </summary>
        static bool IsConnected(Poly3d pp, List<DALVEREX.Genamo.Line3d> lines)
        {
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                var l = pp.Segment(i);
                if (l.Length > .1)
                {
                    var p = l.MidPoint;
                    foreach (var line in lines)
                    {
                        if (line.Distance(p) < .001)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Maps the quad into its own plane with the inverse of the ArbitraryAxis frame and adds
        /// the cutting segments mapped the same way. It then finds the faces of the resulting
        /// planar arrangement. The largest face is discarded, and faces below 0.1 area after
        /// cleaning are skipped. The pieces are lifted back at the z of the last cutting segment.
        /// The caller only calls this with at least one segment.
        /// </summary>
        static List<Poly3d> Trim2(MyQuad q, List<Line3d> lines)
        {

            var plq = new Poly3d(new Point3d[] { q[0], q[1], q[2], q[3] });
            plq.Closed = true;

            var m = ArbitraryAxis(q.Normal);
            var mi = m.Inverse;
            var qp = Poly3dto2d(mi, plq);
            qp.Closed = true;
            var pl = new List<Arc2d>();
            foreach (var l in qp)
            {
                pl.Add(l);
            }
            double q2z = 0;
            foreach (var l in lines)
            {
                var l3 = new Line3d(l);
                l3.Transform(mi);
                q2z = l3.Start.z;
                var l2 = new Arc2d(l3.Start.x, l3.Start.y, l3.End.x, l3.End.y, 0);
                pl.Add(l2);
            }


            var cfr = new CommandInlay();
            var resp = new List<Poly3d>();


            var faces = cfr.FindFaces(pl);
            if (faces.Count <= 0)
            {
                return resp;
            }
            faces.Sort((a, b) => { return (b.Area.CompareTo(a.Area)); });
            faces.RemoveAt(0);

            foreach (var face in faces)
            {
                face.Clean(.01);
                if (face.Area < .1)
                {
                    continue;
                }
                var poly = new Poly3d();
                for (int i = 0; i < face.NodeCount; i++)
                {
                    var p = new Point3d(face[i].x, face[i].y, q2z);
                    p.Transform(m);
                    poly.Add(p);
                }
                poly.Closed = true;
                resp.Add(poly);
            }
            return resp;
        }
        /// <summary>
        /// Maps each vertex by mi and drops the resulting z; the caller keeps the plane height
        /// separately.
        /// </summary>
        static Poly2d Poly3dto2d(Matrix3d mi, Poly3d t)
        {
            var p = new Poly2d();
            for (int i = 0; i < t.NodeCount; i++)
            {
                var p1 = new Point3d(t.Points[i]);
                p1.Transform(mi);
                p.Add(new Point2d(p1.x, p1.y));
            }
            return p;
        }
        /// <summary>
        /// Splits q recursively using the first polyline in pls whose two ends both touch q. Each
        /// end is matched first to a vertex, then to an edge, and edges shorter than 0.01 are
        /// ignored. si and ei hold those vertex or edge indices. The used polyline is removed from
        /// pls, and the two halves are each split again with the remaining polylines. If no
        /// polyline fits, q is added unchanged; a q without a valid plane adds nothing.
        /// </summary>
        static void SplitQuad(Poly3d q, List<Poly3d> pls, List<Poly3d> res)
        {
            if (!q.HasValidPlane())
            {
                return;
            }
            int si = -1, ei = -1;
            int pi = -1;
            for (int i = 0; i < pls.Count; i++)
            {
                si = -1;
                ei = -1;
                var start = pls[i][0];
                var end = pls[i][pls[i].NodeCount - 1];
                for (int j = 0; j < q.NodeCount; j++)
                {
                    if (q.Segment(j).Length < .01)
                    {
                        continue;
                    }
                    if (si < 0 && q[j].Distance(start) < .01)
                    {
                        si = j;
                    }
                    if (ei < 0 && q[j].Distance(end) < .01)
                    {
                        ei = j;
                    }
                }
                for (int k = 0; k < q.NodeCount; k++)
                {
                    var l = q.Segment(k);
                    if (l.Length < .01)
                    {
                        continue;
                    }
                    if (si < 0 && l.Distance(start) < .01)
                    {
                        si = k;
                    }
                    if (ei < 0 && l.Distance(end) < .01)
                    {
                        ei = k;
                    }
                }
                if (si >= 0 && ei >= 0)
                {
                    pi = i;
                    break;
                }
            }
            if (pi < 0)
            {
                res.Add(q);
                return;
            }
            var pline = pls[pi];
            pls.RemoveAt(pi);
            // When both ends touch the same place, the polyline is reversed so that it starts at
            // its end nearer that vertex.
            if (si == ei && q[si].Distance(pline[0]) > q[si].Distance(pline[pline.NodeCount - 1]))
            {
                pline.Reverse();
            }

            var q1 = new Poly3d();
            int cntq = q.NodeCount;
            q1.Add(new Point3d(q[si]));
            for (int i = 0; i < pline.NodeCount; i++)
            {
                q1.Add(new Point3d(pline[i]));
            }
            int cidx = (ei + 1) % cntq;
            while (cidx != si)
            {
                q1.Add(new Point3d(q[cidx]));
                cidx = (cidx + 1) % cntq;
            }
            var q2 = new Poly3d();
            if (si != ei)
            {
                q2.Add(new Point3d(q[ei]));
            }
            for (int i = pline.NodeCount - 1; i >= 0; i--)
            {
                q2.Add(new Point3d(pline[i]));
            }
            if (si != ei)
            {
                cidx = (si + 1) % cntq;
                while (cidx != ei)
                {
                    q2.Add(new Point3d(q[cidx]));
                    cidx = (cidx + 1) % cntq;
                }
            }

            q1.Closed = true;
            q2.Closed = true;
            SplitQuad(q1, pls, res);
            SplitQuad(q2, pls, res);
        }
        /// <summary>
        /// Consumes the input list, chaining lines whose ends lie within 0.01 into polylines.
        /// Chains whose two ends close up within 0.01 are dropped, so only open chains are
        /// returned. An empty input returns null instead of an empty list.
        /// </summary>
        static List<Poly3d> JoinLines(List<Line3d> lines)
        {
            if (lines.Count <= 0)
            {
                return null;
            }
            var polys = new List<Poly3d>();
            while (lines.Count > 0)
            {
                var pts = new LinkList<Point3d>();
                pts.AddFirst(lines[0].Start);
                pts.AddLast(lines[0].End);
                lines.RemoveAt(0);
                Join(pts, lines);
                var pl = new Poly3d();
                foreach (var p in pts)
                {
                    pl.Add(p);
                }
                if (pl.NodeCount > 1 && pl[0].Distance(pl[pl.NodeCount - 1]) > .01)
                {
                    polys.Add(pl);
                }
            }

            return polys;
        }
        /// <summary>
        /// Grows the chain greedily from either end, adding whichever endpoint of a touching line
        /// is not already shared. It stops when no remaining line touches either end.
        /// </summary>
        static void Join(LinkList<Point3d> pts, List<Line3d> lines)
        {
            while (lines.Count > 0)
            {
                bool found = false;

                for (int i = 0; i < lines.Count; i++)
                {
                    if (pts.First.Data.Distance(lines[i].Start) < .01)
                    {
                        pts.AddFirst(lines[i].End);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                    if (pts.First.Data.Distance(lines[i].End) < .01)
                    {
                        pts.AddFirst(lines[i].Start);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                    if (pts.Last.Data.Distance(lines[i].Start) < .01)
                    {
                        pts.AddLast(lines[i].End);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                    if (pts.Last.Data.Distance(lines[i].End) < .01)
                    {
                        pts.AddLast(lines[i].Start);
                        lines.RemoveAt(i);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Where consecutive lines do not meet in either list (gap over 1e-6, with wrap-around), a
        /// bridge line is inserted into both lists together. This keeps bottom and top aligned even
        /// when only one has a gap; the other then gets a zero-length bridge. Each bridge carries
        /// the tag of the line before it.
        /// </summary>
        static void FillGaps(ref List<Line2d> blines, ref List<Line2d> tlines)
        {
            var nblines = new List<Line2d>();
            var ntlines = new List<Line2d>();
            int m = blines.Count;
            for (int i = 0; i < m; i++)
            {
                if ((blines[i].End.Distance(blines[(i + 1) % m].Start) > 1e-6) || (tlines[i].End.Distance(tlines[(i + 1) % m].Start) > 1e-6))
                {
                    nblines.Add(blines[i]);
                    ntlines.Add(tlines[i]);

                    var nbl = new Line2d(blines[i].End, blines[(i + 1) % m].Start);
                    var ntl = new Line2d(tlines[i].End, tlines[(i + 1) % m].Start);

                    nbl.Tag = blines[i].Tag;
                    ntl.Tag = tlines[i].Tag;

                    nblines.Add(nbl);
                    ntlines.Add(ntl);
                }
                else
                {
                    nblines.Add(blines[i]);
                    ntlines.Add(tlines[i]);
                }
            }
            blines = nblines;
            tlines = ntlines;
        }
        /// <summary>
        /// Collects the quads whose intersection with q is reported, along with the intersection
        /// segments. A segment lying along one of q's own four edges (both ends within 1E-6) is
        /// ignored, so neighbours that only share an edge do not count.
        /// </summary>
        static List<MyQuad> CollectQuads(MyQuad q, List<MyQuad> quads, List<DALVEREX.Genamo.Line3d> lines)
        {
            var quadsInside = new List<MyQuad>();
            DALVEREX.Genamo.Line3d l = default(DALVEREX.Genamo.Line3d);
            foreach (var q2 in quads)
            {
                if (Object.ReferenceEquals(q, q2)) continue;
                if (Intersect3d.QuadQuad(q, q2, out l))
                {
                    bool found = true;
                    for (int i = 0; i < 4; i++)
                    {
                        Line3d l1 = q.GetEdge(i);
                        if (l1.Distance(l.Start) < 1E-6 && l1.Distance(l.End) < 1E-6)
                        {
                            found = false;
                            break;
                        }
                    }
                    if (found)
                    {
                        lines.Add(l);
                        quadsInside.Add(q2);
                    }
                }
            }
            return quadsInside;
        }
        /// <summary>
        /// For each consecutive pair (the last pairs with the first), if the infinite lines meet
        /// with t1 &gt;= 0 and t2 &lt;= 1, both lines are set to end and start at that point, which
        /// extends or shortens them. Otherwise each line is cut where it meets bisector i, but only
        /// if that hit lies within the line. When no intersection is reported, the pair is left
        /// unchanged.
        /// </summary>
        static void TrimLines(List<Line2d> L, List<Line2d> bisect)
        {
            for (int i = 0; i < L.Count; i++)
            {
                int j = (i + 1) % L.Count;
                var l1 = L[i];
                var l2 = L[j];
                double t1, t2;
                if (Intersect2d.LineLineParametric(l1, l2, out t1, out t2, 1E-6))
                {
                    if (t1 >= 0 && t2 <= 1.0)
                    {
                        l1.End = l1.Eval(t1);
                        l2.Start = l1.End;
                    }
                    else
                    {
                        if (Intersect2d.LineLineParametric(l1, bisect[i], out t1, out t2, 1E-6))
                        {
                            if (t1 >= 0 && t1 <= 1.0)
                            {
                                l1.End = l1.Eval(t1);
                            }
                            if (Intersect2d.LineLineParametric(l2, bisect[i], out t1, out t2, 1E-6))
                            {
                                if (t1 >= 0 && t1 <= 1.0)
                                {
                                    l2.Start = l2.Eval(t1);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps the polygon into its own plane, forces counterclockwise order, cleans it, and
        /// triangulates it. It then lifts the triangles back at the plane height of the last
        /// vertex. A polygon without a valid plane returns an empty list.
        /// </summary>
        static List<Poly3d> Triangulate(Poly3d t)
        {
            List<Poly3d> resp = new List<Poly3d>();
            if (!t.HasValidPlane())
            {
                return resp;
            }
            var nm = ArbitraryAxis(t.Plane.Normal);
            var nmi = nm.Inverse;
            var poly = new DALVEREX.Genamo.Poly2d();
            double z = 0;
            for (int i = 0; i < t.NodeCount; i++)
            {
                var p1 = new Point3d(t.Points[i]);
                p1.Transform(nmi);
                z = p1.z;
                poly.Add(new Point2d(p1.x, p1.y));
            }
            poly.Closed = true;
            poly.Direction = Direction.CCW;
            poly.Clean();
            var decompose2d = new Decompose2d();

            try
            {
                foreach (Poly2d newpoly in decompose2d.Triangulate(new Region2d(poly)))
                {
                    var pl = new Poly3d();
                    foreach (var p1 in newpoly.Points)
                    {
                        var p2 = new Point3d(p1.x, p1.y, z);
                        p2.Transform(nm);
                        pl.Add(p2);
                    }
                    pl.Closed = true;
                    resp.Add(pl);
                }
            }
            catch
            {

            }
            return resp;
        }
        /// <summary>
        /// Uses the DXF arbitrary-axis rule: when nz lies within 1/64 of the world Z direction in x
        /// and y, X is Y cross nz; otherwise X is Z cross nz. Y is then nz cross X. The frame's Z
        /// is nz exactly as passed in.
        /// </summary>
        public static Matrix3d ArbitraryAxis(Vector3d nz)
        {
            double ON_SQRT_EPSILON = 0.015625;
            Vector3d OcsY;
            if (Math.Abs(nz.x) < ON_SQRT_EPSILON && Math.Abs(nz.y) < ON_SQRT_EPSILON)
            {
                OcsY = DALVEREX.Genamo.Vector3d.YAxis.Cross(nz);
            }
            else
            {
                OcsY = DALVEREX.Genamo.Vector3d.ZAxis.Cross(nz);
            }
            OcsY.Normalize();
            var OcsX = nz.Cross(OcsY);
            OcsX.Normalize();
            return new Matrix3d()
            {
                XAxis = OcsY,
                YAxis = OcsX,
                ZAxis = nz
            };
        }
        /// <summary>
        /// A directional chamfer shifts the whole line by (z - zt) * tan(DirectionalAngle) along
        /// DirectionalDir. Example: zt 0, z -4 and a 45 degree angle give delta -4, so the line
        /// moves distance 4 along that direction. Other chamfers offset the line only above zt or
        /// below zb. Example: zt -2, z 0 and AngleTop 45 degrees give an offset of -2. Between the
        /// two heights an unchanged copy is returned.
        /// </summary>
        static DALVEREX.Genamo.Line2d GetAtZ(DALVEREX.Genamo.Line2d l, ChamferInfo chamfer, double z, double thickness)
        {
            double zt = -chamfer.HeightTop;
            double zb = -thickness + chamfer.HeightBottom;
            if (chamfer.Directional)
            {
                double offsetangle = chamfer.DirectionalDir;
                var angle = chamfer.DirectionalAngle;
                double delta = (z - zt) * Math.Tan(angle);
                var p = l.Start.Polar(offsetangle, -delta);
                double dx = p.x - l.Start.x;
                double dy = p.y - l.Start.y;
                var res = new DALVEREX.Genamo.Line2d(l);

                res.Translate(dx, dy);
                return res;
            }
            else
            {
                if (z > zt)
                {
                    double delta = (z - zt) * Math.Tan(chamfer.AngleTop);
                    return l.Offset(-delta);
                }
                if (z < zb)
                {
                    double delta = (zb - z) * Math.Tan(chamfer.AngleBottom);
                    return l.Offset(-delta);
                }
            }
            return new DALVEREX.Genamo.Line2d(l);
        }
        /// <summary>
        /// A Quad3d whose 2D extents are those of its four corners projected onto XY, which lets
        /// the grid bucket it.
        /// </summary>
        internal class MyQuad : DALVEREX.Genamo.Quad3d, DALVEREX.Genamo.IExtents2d
        {
            public MyQuad(Point3d p1, Point3d p2, Point3d p3, Point3d p4) : base(p1, p2, p3, p4)
            {

            }
            public Extents2d Extents
            {
                get
                {
                    var e = new Extents2d();
                    e.Append(new Point2d(this[0].x, this[0].y));
                    e.Append(new Point2d(this[1].x, this[1].y));
                    e.Append(new Point2d(this[2].x, this[2].y));
                    e.Append(new Point2d(this[3].x, this[3].y));
                    return e;
                }
            }
        }
    }
}
