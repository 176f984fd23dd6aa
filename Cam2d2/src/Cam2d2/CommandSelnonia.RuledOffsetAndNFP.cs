/*
 * Computes ruled offsets of polylines, reshapes rounded corners of an offset polyline, and builds
 * no-fit polygons between a stationary and a moving part, with interactive test commands that
 * select entities, run these routines and draw the results in red. OffsetRuled offsets each edge
 * on its own and joins neighbours by snapping, trimming to an intersection or inserting a
 * connector arc, using ArcWrap to decide when that connector must be complemented. FixCorners
 * relies on FindExtPoint and GetTanPos to sharpen or shrink corner arcs in place. For no-fit
 * polygons, TestNFP pairs loops of the two parts, CalcNFP runs ReducedConv, SplitAndIntersect and
 * Collect in that order, and RemoveFalseLoops filters the loops. ArcSetSweepCallback and
 * IntersectArcs turn arc crossings into split parameters for a plane sweep.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        /// <summary>
        /// Offsets each edge by dist with Offset2 and stitches the pieces into a new polyline,
        /// tagging every result edge with the index of the source edge it came from. A closed input
        /// gets one extra pass that joins the last offset edge back to the first result edge.
        /// </summary>
        static Poly2d OffsetRuled(Poly2d pl, double dist, bool debug = false)
        {
            // With no edges there is nothing to offset, so a copy of the input is returned.
            if (pl.EdgeCount <= 0)
                return new Poly2d(pl);

            Poly2d res = new Poly2d();

            int ix = 0;
            Arc2d a1 = pl.Arc(ix);
            // The post-increment leaves ix at 1, so the tag ix - 1 is 0, the index of the edge
            // just offset.
            Arc2d av = pl.Arc(ix++).Offset2(dist);
            av.Tag = ix - 1;

            bool closed = false;
            // sd is the opposite of the polyline's winding and is only used for the connector when
            // both offset edges have collapsed.
            Direction sd = pl.Direction == Direction.CounterClockwise ? Direction.Clockwise : Direction.CounterClockwise;

            while (!closed)
            {
                Arc2d a = new Arc2d();
                Arc2d ao = new Arc2d();

                // Get next from original polyline

                if (ix < pl.EdgeCount)
                {
                    // After the increment, ix - 1 is the index of a, which becomes the tag of its
                    // offset.
                    a = pl.Arc(ix++);
                }
                else if (pl.Closed) // If we've reached what was originally the last arc, we stop after this iteration
                {
                    // Wrap to the beginning if polyline was closed, and we're finished
                    ao = res.Arc(0);
                    // For the closing pass the partner is the already trimmed first result edge,
                    // and the original first edge supplies the corner vertex a.Start.
                    a = pl.Arc(0);
                    closed = true;
                }
                else
                { // otherwise the original polyline was open, and we're done
                    // An open polyline ends with the last offset edge added untrimmed at its end.
                    res.Add(av);
                    break;
                }

                // Get next from offset polyline

                if (!closed)
                {
                    // Skipped on the closing pass because ao is then the first result edge and
                    // already carries its tag.
                    ao = a.Offset2(dist);
                    ao.Tag = ix - 1;
                }

                // Ends within 0.0001 of the next start are treated as joined, and the end is
                // snapped so the result has no gap.
                if (av.End.Distance(ao.Start) <= 0.0001)
                {
                    av.End = new Point2d(ao.Start);
                    res.Add(av);
                }
                else
                {
                    // Zero or two crossings fall through to a connector arc; only a single
                    // crossing is used as a trim point.
                    var p = Intersect2d.ArcArc(av, ao);

                    if (p.Count == 1)
                    {
                        // Both edges are cut back to the crossing, giving a sharp ruled corner.
                        av.End = new Point2d(p[0]);
                        ao.Start = new Point2d(p[0]);
                        // On the closing pass ao came from res.Arc(0), so the new start is written
                        // into res.Points[0] itself, together with ao's bulge and tag, to move the
                        // first vertex.
                        if (closed && pl.Closed)
                        {
                            res.Points[0] = new PolyPoint2d(ao.Start.x, ao.Start.y, ao.Bulge);
                            res.Points[0].Tag = ao.Tag;
                        }
                        res.Add(av);
                    }
                    else
                    {
                        // By default the connector leaves av.End along av's end tangent and
                        // reaches ao.Start, giving a smooth join.
                        Arc2d conn = Arc2d.CreateSED(av.End, ao.Start, av.EndTangent);

                        // A nearly zero-length av has no usable end tangent. If ao is also tiny,
                        // the connector is centred on the original vertex a.Start and runs in
                        // direction sd. Otherwise it is built backwards from ao.Start along ao's
                        // reversed start tangent and then reversed to run from av.End to ao.Start.
                        if (av.Length < 0.0001)
                        {
                            if (ao.Length < 0.0001)
                            {
                                conn = Arc2d.CreateCSE(a.Start, av.End, ao.Start, sd);
                            }
                            else
                            {
                                conn = Arc2d.CreateSED(ao.Start, av.End, ao.StartTangent + Math.PI);
                                conn.Reverse();
                            }
                        }

                        // a1 is the original edge that produced av; when its offset would pass its
                        // own centre, the other part of the connector's circle is used instead.
                        if (ArcWrap(a1, dist))
                        {
                            conn = conn.Complement();
                        }

                        res.Add(av);
                        // The connector takes the tag of the following edge.
                        conn.Tag = ao.Tag;
                        res.Add(conn);
                    }
                }

                // The next pass joins from ao, and a1 tracks the original edge behind it.
                av = ao;
                a1 = a;

                if (closed)
                {
                    // The closing pass has joined the last edge to the first, so the result is
                    // marked closed.
                    res.Closed = true;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Tells whether offsetting a curved edge by dist would give a negative radius, beyond a
        /// tolerance of 0.0001. A negative bulge flips the sign of dist because the same offset
        /// moves toward the centre for one arc direction and away from it for the other. For
        /// example, radius 2 with positive bulge and dist -3 gives -1, so the result is true; with
        /// a negative bulge dist becomes 3, the sum is 5 and the result is false.
        /// </summary>
        static bool ArcWrap(Arc2d a, double dist)
        {
            if (a.Linear)
                return false;

            if (a.Bulge < 0.0)
                dist = -dist;

            return (a.Radius + dist) < -0.0001;
        }

        /// <summary>
        /// Works through pl in place, treating every curved edge whose radius matches offradius
        /// within 0.0001 as a rounded corner between the edges before and after it. Where the
        /// neighbours, extended, meet at a point, the corner is either replaced by a smaller
        /// tangent arc or collapsed to that sharp point, depending on how far the point lies from
        /// the corner centre. Corners are skipped by containment tests that depend on the winding
        /// of orig.
        /// </summary>
        void FixCorners(Poly2d pl, Poly2d orig, double offradius, double dist)
        {
            // Convex and reflex might not be the best terminology below, but see:
            // https://www.cs.cmu.edu/~quake/robust.html
            // http://dl.acm.org/citation.cfm?id=103102
            // http://dl.acm.org/citation.cfm?id=1029091

            bool odir = orig.Direction == Direction.Clockwise;
            for (int i = 0; i < pl.EdgeCount; ++i)
            {
                Arc2d a0 = pl.Arc(i);

                if (!a0.Linear)
                {
                    if (Calc.Equals(a0.Radius, offradius, 0.0001))
                    {
                        Arc2d al = pl.Arc(i - 1);
                        Arc2d ar = pl.Arc(i + 1);
                        // dist * 1000 sets how far straight neighbours are extended when searching
                        // for their meeting point.
                        Point2d ep = FindExtPoint(al, ar, dist * 1000.0);
                        if (ep != null)
                        {
                            // A counterclockwise corner is kept only when ep lies outside pl for a
                            // counterclockwise orig, or inside pl for a clockwise one.
                            if (a0.Direction == Direction.CounterClockwise)
                            {
                                bool contains = pl.Contains(ep);
                                if (contains && !odir)
                                    continue;
                                if (!contains && odir) // Not part of original poly
                                    continue;
                            }
                            else
                            {
                                // A clockwise corner is kept in the opposite cases, and only if ep
                                // is also within 0.1 of orig.
                                bool contains = pl.Contains(ep);
                                if (!contains && !odir || (contains && odir))
                                    continue;
                                if (orig.Distance(ep) > 0.1)
                                    continue;
                            }

                            // When the meeting point lies farther than dist from the corner
                            // centre, the corner is rebuilt with a smaller arc rather than made
                            // sharp.
                            if (a0.Center.Distance(ep) > dist) // Does not intersect the offset
                            {

                                Direction dir = a0.Direction;

                                // The Apollonius solutions are circles tangent to both neighbours
                                // and to a circle of radius dist around the corner centre.
                                Circle2d target = new Circle2d(a0.Center, dist);
                                var v = Apollonius2d.ComputeTanTanTan(al, ar, target);
                                foreach (Circle2d c in v)
                                {

                                    // A candidate must be smaller than the current corner and have
                                    // its centre within dist of the corner centre.
                                    if (c.Radius < a0.Radius && a0.Center.Distance(c.Center) < dist)
                                    {
                                        bool contained = orig.Contains(c.Center);
                                        if ((!contained && !odir) || (contained && odir)) // part of original poly
                                        {

                                            // Each tangent point is the foot of the perpendicular
                                            // from the candidate centre onto the neighbour's
                                            // infinite line or full circle.
                                            Point2d lp = GetTanPos(al, c.Center);
                                            Point2d rp = GetTanPos(ar, c.Center);

                                            // Each tangent point must lie more than 0.01 from its
                                            // current neighbouring edge, so it sits on that edge's
                                            // extension and the neighbour gets longer.
                                            if (al.Distance(lp) > 0.01 && ar.Distance(rp) > 0.01)
                                            {
                                                // Make sure we don't make the adjacent edges negative due to floating point inaccuracies
                                                // This replaces the need to snap small edges

                                                Arc2d ca = Arc2d.CreateCSE(c.Center, lp, rp, dir);
                                                // The neighbours are trimmed as copies first, so al
                                                // and ar change only if the tangent check below
                                                // passes.
                                                Arc2d ll = new Arc2d(al);
                                                Arc2d rr = new Arc2d(ar);
                                                ll.SetEnd(lp);
                                                rr.SetStart(rp);

                                                // Check if shifting the points is really neccessary
                                                if (Calc.AngleEquals(ll.EndTangent, ca.StartTangent)
                                                    && Calc.Equals(rr.StartTangent, ca.EndTangent))
                                                {

                                                    // Commits the new corner: the previous vertex takes
                                                    // the new bulge of al, the corner vertex moves to lp
                                                    // with the new arc's bulge, and the next vertex
                                                    // moves to rp with ar's bulge. break keeps the first
                                                    // accepted circle.
                                                    al.SetEnd(lp);
                                                    ar.SetStart(rp);


                                                    pl[i - 1].Bulge = al.Bulge;
                                                    pl[i].x = lp.x;
                                                    pl[i].y = lp.y;
                                                    pl[i].Bulge = ca.Bulge;
                                                    pl[i + 1].x = rp.x;
                                                    pl[i + 1].y = rp.y;
                                                    pl[i + 1].Bulge = ar.Bulge;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Check if we wrapped

                                Arc2d al1 = new Arc2d(al);
                                // Trial copies of the neighbours are extended to meet at ep before
                                // anything in pl is changed.
                                Arc2d ar1 = new Arc2d(ar);

                                al1.SetEnd(ep);
                                ar1.SetStart(ep);

                                // The sharp corner is accepted only if neither extended neighbour
                                // passes closer to the corner centre than offradius - 0.001.
                                if (!(al1.Distance(a0.Center) < offradius - 0.001) && !(ar1.Distance(a0.Center) < offradius - 0.001))
                                {
                                    al.SetEnd(ep);
                                    ar.SetStart(ep);

                                    // Both ends of the corner edge move to ep, each keeping its
                                    // tag, so the corner arc shrinks to a point between the
                                    // extended neighbours.
                                    object tl = pl[i].Tag;
                                    pl[i] = new PolyPoint2d(ep);
                                    pl[i].Tag = tl;

                                    tl = pl[i + 1].Tag;
                                    pl[i + 1] = new PolyPoint2d(ep);
                                    pl[i - 1].Bulge = al.Bulge;
                                    pl[i + 1].Bulge = ar.Bulge;
                                    pl[i + 1].Tag = tl;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds where a1, continued past its end, meets a2, continued back before its start.
        /// Straight edges become rays of length maxdist + 1 and curved edges are continued around
        /// their own circle. Returns null for a tangent-continuous join, when either continuation
        /// crosses the other original edge, or when the continuations never meet.
        /// </summary>
        Point2d FindExtPoint(Arc2d a1, Arc2d a2, double maxdist)
        {
            if (Calc.AngleEquals(a1.EndTangent, a2.StartTangent))
                return null; // Colinear

            Arc2d v1;

            if (a1.Linear)
            {
                // The ray starts at a1.End and points in the start-to-end direction of a1.
                v1 = new Arc2d(a1.End, a1.End.Polar(a1.Start.Angle(a1.End), maxdist + 1.0), 0.0);
            }
            else
            {
                v1 = a1.Complement();
                v1.Reverse();
            }

            Arc2d v2;

            if (a2.Linear)
            {
                // The ray starts at a2.Start and points in the end-to-start direction, backwards
                // along a2.
                v2 = new Arc2d(a2.Start, a2.Start.Polar(a2.End.Angle(a2.Start), maxdist + 1.0), 0.0);
            }
            else
            {
                v2 = a2.Complement();
                v2.Reverse();
            }

            if (Intersect2d.ArcArc(a1, v2).Count > 0)
                return null; // No vertex
            if (Intersect2d.ArcArc(a2, v1).Count > 0)
                return null; // No vertex

            var v = Intersect2d.ArcArc(v1, v2);

            if (v.Count <= 0)
                return null;

            if (v.Count == 1)
                return v[0];

            // Both trial arcs are copies of v1, so their lengths measure how far along a1's
            // continuation each crossing lies, and the nearer one is returned.
            Arc2d vt1 = new Arc2d(v1);
            Arc2d vt2 = new Arc2d(v1);
            vt1.SetEnd(v[0]);
            vt2.SetEnd(v[1]);

            Point2d ret = v[0];
            if (vt2.Length < vt1.Length)
                ret = v[1];

            return ret;
        }

        /// <summary>
        /// Returns the point of a's line or full circle closest to pt; for a circle centred at pt
        /// this is where it touches that line or circle.
        /// </summary>
        Point2d GetTanPos(Arc2d a, Point2d pt)
        {
            if (a.Linear)
            {
                Line2d l = new Line2d(a.Start, a.End);
                return l.ClosestPointInfinite(pt);
            }
            else
            {
                Circle2d c = new Circle2d(a.Center, a.Radius);
                return c.ClosestPoint(pt);
            }
        }


        /// <summary>
        /// Runs a bevel trim with value 0.2 on one selected entity and draws the result in red.
        /// </summary>
        void TestPoorTrim()
        {
            LinkListNode<Entity> ent;
            CoreAPI.SelectEntity(out ent, "", null, null);
            CadAPI.AddPoly(BevelOffset.PoorTrimAdvancedBevel(new PartPoly(ent.Data.ToPoly(), null), 0.2, true).ToPoly(), CadColor.Red);
        }

        /// <summary>
        /// Checks that edge tags survive offset and union by tagging each vertex of the selected
        /// shape with its index. It then offsets by 10 with square-extended gaps, draws every
        /// resulting edge in red, and draws a green line from each edge's midpoint to the midpoint
        /// of the source edge its tag names.
        /// </summary>
        void TestBoolTags()
        {
            LinkListNode<Entity> ent;
            CoreAPI.SelectEntity(out ent, "", null, null);

            Poly2d poly = ent.Data.ToPoly(); // Original 

            for (int i = 0; i < poly.NodeCount; ++i)
                poly[i].Tag = i;

            Poly2d off = poly.Offset(10.0, OffsetGapType.OGT_SquareExtend, 0.0);

            foreach (Poly2d p in PolyClip2d.Union(off, false, false))
            {
                foreach (Arc2d a in p)
                {
                    CadAPI.AddArc(a, CadColor.Red);

                    // The cast needs every edge of the union result to carry an int tag.
                    Arc2d ta = poly.Arc((int)a.Tag);
                    CadAPI.AddLine(new Line2d(a.MidPoint, ta.MidPoint), CadColor.Green);
                }
            }
        }

        /// <summary>
        /// Simplifies every loop of the selected entities using the step count and tolerance the
        /// user enters, showing each result in red and pausing between loops.
        /// </summary>
        void Simplify22()
        {
            InputSelect sel = new InputSelect(LTF.SelectObjects, "", InputSelectStyle.UseExisting);

            if (sel.Activate() != InputResult.OK)
                return;

            List<Poly2d> pp = new List<Poly2d>();
            foreach (LinkListNode<Entity> x in sel.SelectedEntites)
                foreach (Poly2d poly in x.Data.ToRegion())
                    pp.Add(poly);

            double dist = 1.0;
            CoreAPI.GetDouble(ref dist, "Distance", 0.0);
            int numSteps = 100;
            CoreAPI.GetInt(ref numSteps, "Number of steps", null, null);

            List<LinkListNode<Entity>> temp_entities = new List<LinkListNode<Entity>>();

            foreach (Poly2d p in pp)
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                // The tolerance is a hundredth of the entered distance, so the default 1.0 gives
                // 0.01.
                Poly2d dp = PolygonSimplification.Calculate(p, numSteps, dist / 100.0);

                // Only the latest result stays on screen, because the previous preview is erased
                // first.
                CoreAPI.CurrentDrawing.EraseEntities(temp_entities);
                temp_entities.Clear();

                temp_entities.Add(CadAPI.AddPoly(dp, CadColor.Red));

                CoreAPI.Redraw();
                CoreAPI.Halt();
                CoreAPI.EchoLine(sw.ElapsedMilliseconds.ToString());

                sw.Stop();
            }
        }

        /// <summary>
        /// Builds the no-fit polygon of a moving part around a stationary part from the original
        /// geometry of two selected part entities, and reports the elapsed milliseconds.
        /// </summary>
        void TestNFP()
        {
            LinkListNode<Entity> x;
            if (CoreAPI.SelectEntity(out x, "Select stationary part", null, null) != InputResult.OK)
                return;

            Region2d sta = new Region2d((x.Data as EntityPart).Part.Part.Original);
            if (CoreAPI.SelectEntity(out x, "Select moving part", null, null) != InputResult.OK)
                return;

            Region2d mov = new Region2d((x.Data as EntityPart).Part.Part.Original);

            // Both regions are cleaned with tolerance 0.001 before edges are paired.
            sta.Clean(0.001);
            mov.Clean(0.001);

            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

            sw.Start();

            List<Poly2d> nfp = new List<Poly2d>();

            for (int t = 0; t < mov.PolyCount; ++t)
            {
                Direction dirt = mov[t].Direction;
                double mvarea = mov[t].Area;

                for (int s = 0; s < sta.PolyCount; ++s)
                {
                    Direction dirs = sta[s].Direction;
                    double stationaryArea = sta[s].Area;

                    // A loop pair is convolved when both loops are counterclockwise. It is also
                    // convolved when exactly one is clockwise and that loop's area is the larger
                    // of the two.
                    if (dirt == Direction.CounterClockwise && dirs == Direction.CounterClockwise) // Inner NFP
                        nfp.AddRange(CalcNFP(sta[s], mov[t]));
                    else if (dirt == Direction.CounterClockwise && dirs == Direction.Clockwise && mvarea < stationaryArea) // Parts removed
                        nfp.AddRange(CalcNFP(sta[s], mov[t]));
                    else if (dirt == Direction.Clockwise && dirs == Direction.CounterClockwise && stationaryArea < mvarea) // Parts have holes
                        nfp.AddRange(CalcNFP(sta[s], mov[t]));
                }
            }

            // Duplicate and interior loops from all pairs are filtered in one pass over the
            // combined list.
            nfp = RemoveFalseLoops(nfp, sta, mov);

            CoreAPI.EchoLine(sw.ElapsedMilliseconds.ToString());

            foreach (Poly2d p in nfp)
                CadAPI.AddPoly(p, CadColor.Red);
        }

        /// <summary>
        /// The no-fit polygon of one loop pair is built by splitting and intersecting the reduced
        /// convolution edges, then collecting them into loops.
        /// </summary>
        List<Poly2d> CalcNFP(Poly2d stationary, Poly2d moving)
        {
            List<Arc2d> rc = ReducedConv(stationary, moving);

            rc = SplitAndIntersect(rc);

            return Collect(rc);
        }

        /// <summary>
        /// Builds the edge set of stationary plus moving reflected through the origin, limited to
        /// pairs that can be in contact. It pairs each edge with each non-reflex vertex of the
        /// other loop when the edge's direction fits within the vertex's angle range, and adds
        /// arc-touching-edge contacts between curved and straight or curved edges.
        /// </summary>
        List<Arc2d> ReducedConv(Poly2d stationary, Poly2d moving) // A + B*(-1)
        {
            List<Arc2d> ret = new List<Arc2d>();

            List<NFPMEdge> mev = new List<NFPMEdge>();
            List<NFPMEdge> sev = new List<NFPMEdge>();
            List<NFPMVertex> mvx = new List<NFPMVertex>();
            List<NFPMVertex> svx = new List<NFPMVertex>();

            for (int i = 0; i < moving.EdgeCount; ++i)
            {
                var e = new NFPMEdge(moving.Arc(i));
                mev.Add(e);

                // Each vertex is formed by the previous edge and the current one; reflex vertices
                // cannot touch an edge and are left out.
                var v = new NFPMVertex(moving.Arc(i - 1), moving.Arc(i));
                if (!v.reflex)
                    mvx.Add(v);
            }

            for (int j = 0; j < stationary.EdgeCount; ++j)
            {
                var e = new NFPMEdge(stationary.Arc(j));
                sev.Add(e);

                var v = new NFPMVertex(stationary.Arc(j - 1), stationary.Arc(j));
                if (!v.reflex)
                    svx.Add(v);
            }

            // moving edge with stationary vertex

            foreach (NFPMEdge e in mev)
            {
                foreach (NFPMVertex v in svx)
                {
                    if (e.edge.Linear)
                    {
                        // A moving straight edge contributes only if its reversed angle lies
                        // between the vertex's two angles.
                        if (Calc.IsAngleBetween(e.ang1 + Calc.PI, v.ang1, v.ang2))
                        {
                            Arc2d a = new Arc2d(e.edge);
                            // Rotating by π reflects the moving edge through the origin, and it is
                            // then placed at the stationary vertex.
                            a.Rotate(Calc.PI);
                            a = new Arc2d(a.Start + v.vertex, a.End + v.vertex, 0.0);
                            ret.Add(a);
                        }
                    }
                    else
                    {
                        // For a curved edge, ValidArcs yields the sub-arcs whose directions fit
                        // the vertex, and each is reflected and translated like a straight edge.
                        foreach (Arc2d c in ValidArcs(e, v))
                        {
                            Arc2d a = new Arc2d(c);
                            a.Rotate(Calc.PI);
                            a = new Arc2d(a.Start + v.vertex, a.End + v.vertex, a.Bulge);
                            ret.Add(a);
                        }
                    }
                }
            }


            // stationary edge with moving vertex

            foreach (NFPMEdge e in sev)
            {
                foreach (NFPMVertex v in mvx)
                {
                    if (e.edge.Linear)
                    {
                        if (Calc.IsAngleBetween(e.ang1, v.ang1 + Calc.PI, v.ang2 + Calc.PI))
                        {
                            Point2d vert = new Point2d(v.vertex);
                            // The moving vertex is reflected through the origin and the stationary
                            // edge is shifted by it.
                            vert.Rotate(Calc.PI);

                            Arc2d a = new Arc2d(e.edge.Start + vert, e.edge.End + vert, 0.0);
                            ret.Add(a);
                        }
                    }
                    else
                    {
                        foreach (Arc2d c in ValidArcs(e, v))
                        {
                            Point2d vert = new Point2d(v.vertex);
                            vert.Rotate(Calc.PI);

                            Arc2d a = new Arc2d(c.Start + vert, c.End + vert, c.Bulge);
                            ret.Add(a);
                        }
                    }
                }
            }

            // Edge-edge contact

            foreach (NFPMEdge me in mev)
            {
                Direction mds = me.edge.Direction;

                foreach (NFPMEdge se in sev)
                {
                    Direction sds = se.edge.Direction;

                    // A moving line touches a convex stationary arc at the arc point whose angle
                    // is the line's reversed direction; the reflected line is placed there.
                    if (mds == Direction.None && sds == Direction.CounterClockwise) // Line-arc
                    {
                        if (Calc.IsAngleBetween(me.ang1 + Calc.PI,
                                se.ang1, se.ang2))
                        {
                            Point2d v = se.edge.Center.Polar(me.ang1 + Calc.PI, se.edge.Radius);
                            Arc2d a = new Arc2d(me.edge);
                            a.Rotate(Calc.PI);
                            a = new Arc2d(a.Start + v, a.End + v, 0.0);
                            ret.Add(a);
                        }
                    }
                    else if (mds == Direction.Clockwise && sds == Direction.CounterClockwise) // Arc-arc
                    {
                        // A clockwise moving arc can only cradle a convex stationary arc of equal
                        // or smaller radius.
                        if (me.edge.Radius >= se.edge.Radius) // Only add valid arcs
                        {
                            // Possible contact area

                            Arc2d con = Arc2d.CreateCRAA(se.edge.Center, se.edge.Radius, me.ang2 + Calc.PI, me.ang1 + Calc.PI);

                            foreach (Arc2d ca in ExtractValidArcs(se.edge, con))
                            {
                                Point2d ms = ca.Center;

                                // The contact path is an arc of radius equal to the difference of
                                // the two radii around each valid stationary sub-arc's centre,
                                // then shifted by the reflected moving centre.
                                Arc2d r = Arc2d.CreateCSE(ms, ms.Polar(ca.EndAngle + Calc.PI, me.edge.Radius - ca.Radius),
                                            ms.Polar(ca.StartAngle + Calc.PI, me.edge.Radius - ca.Radius), Direction.Clockwise);

                                Point2d v = me.edge.Center;
                                v.Rotate(Calc.PI);

                                r = new Arc2d(r.Start + v, r.End + v, r.Bulge);
                                ret.Add(r);
                            }
                        }
                    }
                    else if (mds == Direction.CounterClockwise && sds == Direction.None) // Arc-line
                    {
                        if (Calc.IsAngleBetween(se.ang1 + Calc.PI,
                                me.ang1, me.ang2))
                        {
                            // Mirrors the line-arc case: the stationary line is shifted by the
                            // reflected contact point on the moving arc.
                            Point2d v = me.edge.Center.Polar(se.ang1 + Calc.PI, me.edge.Radius);
                            Arc2d a = new Arc2d(se.edge);
                            v.Rotate(Calc.PI);
                            a = new Arc2d(a.Start + v, a.End + v, 0.0);
                            ret.Add(a);
                        }

                    }
                    else if (mds == Direction.CounterClockwise && sds == Direction.Clockwise) // Arc-arc
                    {
                        if (se.edge.Radius >= me.edge.Radius) // Only add valid arcs
                        {
                            // Possible contact area

                            Arc2d con = Arc2d.CreateCRAA(me.edge.Center, me.edge.Radius, se.ang2 + Calc.PI, se.ang1 + Calc.PI);

                            foreach (Arc2d ca in ExtractValidArcs(me.edge, con))
                            {
                                Point2d ms = ca.Center;

                                Arc2d r = Arc2d.CreateCSE(ms, ms.Polar(ca.EndAngle + Calc.PI, se.edge.Radius - ca.Radius),
                                            ms.Polar(ca.StartAngle + Calc.PI, se.edge.Radius - ca.Radius), Direction.Clockwise);
                                r.Rotate(Calc.PI);

                                Point2d v = se.edge.Center;
                                r = new Arc2d(r.Start + v, r.End + v, r.Bulge);

                                ret.Add(r);
                            }
                        }
                    }
                    else if (mds == Direction.CounterClockwise && sds == Direction.CounterClockwise) // Arc-arc
                    {
                        // Two convex arcs roll around each other on a radius equal to the sum of
                        // their radii; for example radii 3 and 2 give a path of radius 5 around
                        // the stationary centre, shifted by the reflected moving centre.
                        Arc2d con = Arc2d.CreateCRAA(se.edge.Center, se.edge.Radius, me.ang2 + Calc.PI, me.ang1 + Calc.PI);

                        foreach (Arc2d ca in ExtractValidArcs(se.edge, con))
                        {
                            Point2d ms = ca.Center;

                            Arc2d r = Arc2d.CreateCSE(ms, ms.Polar(ca.StartAngle, ca.Radius + me.edge.Radius),
                                        ms.Polar(ca.EndAngle, ca.Radius + me.edge.Radius), Direction.CounterClockwise);

                            Point2d v = me.edge.Center;
                            v.Rotate(Calc.PI);

                            r = new Arc2d(r.Start + v, r.End + v, r.Bulge);
                            ret.Add(r);
                        }
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Sorts the candidate loops by area, largest first, and always keeps the largest one.
        /// Every other loop is cleaned and kept only if it is not counterclockwise and the moving
        /// part, placed just beside the loop's first edge, does not overlap the stationary part.
        /// The sort reorders the caller's list.
        /// </summary>
        List<Poly2d> RemoveFalseLoops(List<Poly2d> loops, Region2d stationary, Region2d moving)
        {
            List<Poly2d> ret = new List<Poly2d>();

            if (loops.Count <= 0)
                return ret;

            loops.Sort((a, b) => b.Area.CompareTo(a.Area));

            ret.Add(loops[0]);

            for (int i = 1; i < loops.Count; ++i)
            {
                loops[i].Clean();

                if (loops[i].Direction != Direction.CounterClockwise) // Keep Outer Loops
                {
                    Arc2d a = loops[i].Arc(0);
                    // The test point lies 0.001 to the right of the first edge's midpoint,
                    // measured perpendicular to its start tangent.
                    Point2d mp = a.MidPoint.Polar(a.StartTangent - Calc.HALF_PI, 0.001);
                    Region2d m = new Region2d(moving);
                    // Translating a copy by the test point puts the moving part's origin there,
                    // which is its reference point in the convolution.
                    m.Translate(mp.x, mp.y);
                    if (!PolysIntersect(stationary, m))
                    {
                        ret.Add(loops[i]);
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// For each pair of extents the sweep reports, the arcs' crossing parameters are stored
        /// against each arc's id. The result is Split when any parameter was found, and Coincident
        /// otherwise. Both objects must be Arc2d for the casts to work.
        /// </summary>
        PlaneSweepResult ArcSetSweepCallback(IExtents2d o1, IExtents2d o2, int ida, int idb, ref List<PlaneSweepIntersection> res)
        {
            Arc2d a = (Arc2d)o1;
            Arc2d b = (Arc2d)o2;

            List<double> par1 = new List<double>();
            List<double> par2 = new List<double>();

            IntersectArcs(a, b, par1, par2);

            for (int i = 0; i < par1.Count; ++i)
                res.Add(new InterInfo(par1[i], ida));
            for (int i = 0; i < par2.Count; ++i)
                res.Add(new InterInfo(par2[i], idb));

            if (par1.Count > 0 || par2.Count > 0)
                return PlaneSweepResult.Split;

            return PlaneSweepResult.Coincident;
        }

        bool EqualPoints(Point2d p1, Point2d p2)
        {
            // Points are equal when each coordinate matches within Calc.Equals' default tolerance.
            return Calc.Equals(p1.x, p2.x) && Calc.Equals(p1.y, p2.y);
        }

        /// <summary>
        /// Collects, for each arc, the parameters where the other arc crosses or touches it away
        /// from its own endpoints. Shared endpoints never become split points, so edges that simply
        /// meet end to end are not split.
        /// </summary>
        void IntersectArcs(Arc2d a1, Arc2d a2, List<double> par1, List<double> par2)
        {
            // Genamo's arc intersect has a mistake in detection of endpoint intersects (intersect endpoint of a2 against endpoint of a1)

            // EPS needs to exceed whatever inaccuracies you can get from rotations
            const double EPS = 0.000001;

            foreach (Point2d p in Intersect2d.ArcArc(a1, a2))
            {
                // A crossing at one of an arc's own endpoints gives no split on that arc; for
                // example, if a2 starts at the middle of a1, only a1 gets a parameter.
                if (!EqualPoints(p, a1.Start) && !EqualPoints(p, a1.End))
                    par1.Add(a1.Param(p));

                if (!EqualPoints(p, a2.Start) && !EqualPoints(p, a2.End))
                    par2.Add(a2.Param(p));
            }

            bool startstart = EqualPoints(a1.Start, a2.Start);
            bool startend = EqualPoints(a1.Start, a2.End);
            bool endstart = EqualPoints(a1.End, a2.Start);
            bool endend = EqualPoints(a1.End, a2.End);

            // Repair point intersections

            double sseP = a1.Distance(a2.Start);
            // Distances from each endpoint to the other arc catch T-junctions that the crossing
            // test misses.
            double sesP = a1.Distance(a2.End);
            double essP = a2.Distance(a1.Start);
            double eseP = a2.Distance(a1.End);

            // a2.Start touching a1 gives a split on a1 only if a2.Start is not already one of a1's
            // endpoints; the other three checks follow the same rule.
            if (sseP <= EPS && !startstart && !endstart)
                par1.Add(a1.Param(a2.Start));

            if (sesP <= EPS && !startend && !endend)
                par1.Add(a1.Param(a2.End));

            if (essP <= EPS && !startstart && !startend)
                par2.Add(a2.Param(a1.Start));

            if (eseP <= EPS && !endstart && !endend)
                par2.Add(a2.Param(a1.End));
        }

    }
}
