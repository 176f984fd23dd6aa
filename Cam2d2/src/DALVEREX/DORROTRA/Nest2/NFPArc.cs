/*
 * Traces where a reference point of outline B goes as B slides in contact around outline A,
 * collecting the visited points as a polygon. RegisterEdges turns both polylines into chord edges,
 * links each edge to its predecessor, puts them into spatial grids and returns B's starting
 * offset. It must run first, because FindPairs and TrimTranslation read gridA and gridB. Each step
 * of CalcNFP finds touching edge pairs, keeps the slides that no other contact forbids, picks one,
 * shortens it to the first collision, then moves both the point and the shared offset BV. B's
 * edges stay in their own coordinates, and BV is added wherever they are compared with A.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.Nest2
{
    public class NFPArc
    {
        /// <summary>
        /// A's edges are built with the flag true and B's with false, indexed in polyline order
        /// without the dropped short chords.
        /// </summary>
        List<Edge> A = new List<Edge>();
        List<Edge> B = new List<Edge>();

        GeometryGrid2d<Edge> gridA;
        GeometryGrid2d<Edge> gridB;
        /// <summary>
        /// B's current offset from its own coordinates. CalcNFP accumulates every step into it, and
        /// each test against B's edges adds it.
        /// </summary>
        Vector2d BV = new Vector2d();
        public Poly2d Calculate(Poly2d plA, Poly2d plB, Point2d bp, bool inner = false, double gridcnt = 25)
        {
            return null;
        }

        /// <summary>
        /// The returned entities let CalcNFP erase this drawing before B is redrawn at its next
        /// offset.
        /// </summary>
        private List<LinkListNode<Entity>> PlotB(int col)
        {
            List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
            foreach (Edge e in B)
            {
                Line2d l = new Line2d(e.L);
                l.Translate(this.BV);
                ents.Add (CadAPI.AddLine(l, col));
            }
            return ents;
        }

        Poly2d CalcNFP(Point2d bp)
        {
            // Plot BP
            Poly2d NFP = new Poly2d();
            NFP.Add (new Point2d(bp));
            // The first selection measures angles from straight up, (0,1), and later selections
            // measure them from the previous step.
            Vector2d lastv = new Vector2d(0, 1);

            // Iterate
            List<LinkListNode<Entity>> dBest = new List<LinkListNode<Entity>>();
            while (true)
            {
                // Escape leaves the loop with the outline still open.
                if (CoreAPI.IsEscapeDown()) break;

                List<EdgePair> pairs = FindPairs();
                List<EdgePair> valid = FindValid(pairs);
                // With no valid slide the loop stops and the open outline is returned.
                if (valid.Count <= 0)
                {
                    MessageBox.Show("No valid direction found.");
                    break;
                }
                EdgePair dir = SelectDirection(valid, lastv);

                dir.VEdge.Used = true;

                // The chosen slide is cut to the distance at which B first hits A along it.
                dir.V.Length = TrimTranslation(dir.V);
                CoreAPI.CurrentDrawing.EraseEntities(dBest);
                dBest.Clear();
                lastv = new Vector2d(dir.V);
                // bp and BV move by the same vector, so bp keeps following the same point of B.
                bp.Translate(dir.V);
                this.BV += dir.V;
                dBest.AddRange(PlotB(CadColor.Red));
                CoreAPI.Redraw();
                CoreAPI.Halt();
                // The loop closes once the reference point is back within 1e-6 of the first edge.
                // The point is added after this test, so the start is not repeated.
                if (NFP.EdgeCount > 0 && NFP.Arc(0).Distance(bp) < 1e-06)
                {
                    NFP.Closed = true;
                    break;
                }
                NFP.Add(new Point2d(bp));
            }
            return NFP;
        }

        /// <summary>
        /// Keeps the candidate with the smallest AngleCCW value from lastv. Angles equal under
        /// Calc.Equals go to the longer vector, and otherwise the earlier candidate wins.
        /// </summary>
        private EdgePair SelectDirection(List<EdgePair> valid, Vector2d lastv)
        {
            int best = 0;
            double a = lastv.AngleCCW(valid[0].V);
            double length = valid[0].V.Length;

            for (int i = 1; i < valid.Count; ++i)
            {
                double aC = lastv.AngleCCW(valid[i].V);
                double lengthC = valid[i].V.Length;
                if (Calc.Equals(aC, a))
                {
                    if (lengthC > length)
                    {
                        best = i;
                        a = aC;
                        length = lengthC;
                    }
                }
                else
                {
                    if (aC < a)
                    {
                        best = i;
                        a = aC;
                        length = lengthC;
                    }
                }
            }

            return valid[best];
        }

        /// <summary>
        /// Returns the length along v at which the first contact occurs, never more than v's
        /// length. With single set, it returns the first qualifying hit found, which need not be
        /// the nearest. With plot set, the A edges that face the move are drawn in green.
        /// </summary>
        private double TrimTranslation(Vector2d v, bool single = false, bool plot = false)
        {
            Extents2d gA = new Extents2d (gridA.Extents);
            Extents2d gB = new Extents2d ( gridB.Extents);
            // B's box is moved to its current place before the sweeps are built.
            gB.Translate(this.BV);

            // Collect entities within overlap area
            Extents2d overlapA = OverlapBox(gA, gB, v);

            Extents2d overlapB = OverlapBox(gB, gA, -v);
            // The sweep of A by -v is moved back into B's own coordinates for the gridB lookup.
            overlapB.Translate(-this.BV);

            List<Edge> bA = gridA.Collect(overlapA);
            List<Edge> bB = gridB.Collect(overlapB);

            List<Edge> eS = new List<Edge>();
            List<Edge> eMS = new List<Edge>();
            foreach (Edge l in bB)
            {
                // B edges whose start, moved by v, passes Right become targets (eMS). Corner edges
                // also qualify as ray starts (eS) when their previous edge passes instead.
                bool isRight = l.Right(l.Start + v);
                if (l.Corner)
                {
                    if (isRight)
                        eS.Add(l);
                    else if (l.Prev.Right(l.Prev.Start + v))
                        eS.Add(l);
                }
                if (isRight)
                    eMS.Add(l);
            }

            // NARROW GEOMETRY
            List<Edge> eE = new List<Edge>();
            List<Edge> eME = new List<Edge>();
            foreach (Edge l in bA)
            {
                // The same selection for A uses Left, giving ray starts eE and target edges eME.
                bool isLeft = l.Left(l.Start + v);
                if (l.Corner)
                {
                    if (isLeft)
                        eE.Add(l);
                    else if (l.Prev.Left(l.Prev.Start + v))
                        eE.Add(l);
                }
                if (isLeft)
                {
                    eME.Add(l);
                    if (plot)
                        CadAPI.AddLine(l.L, CadColor.Green);
                }
            }

            // Pre-render MS
            List<Line2d> lMS = new List<Line2d>();
            List<Extents2d> bbMS = new List<Extents2d>();
            foreach (Edge l in eMS)
            {
                // Target B edges are moved into A's frame once and their boxes cached, because
                // every A ray tests all of them.
                Line2d mS = new Line2d(l.L.Start + this.BV, l.L.End + this.BV);
                lMS.Add(mS);
                bbMS.Add(mS.Extents);
            }

            // Pre-render v
            Vector2d s = new Vector2d(v);
            // The limit starts at the full length of v, so the result cannot exceed it.
            double length = s.Length;

            // Calculate
            foreach (Edge l in eS)
            {
                Line2d seg = new Line2d(l.Start + this.BV, l.Start + s + this.BV);
                Extents2d e = seg.Extents;
                // The box is padded by 0.1 so edges that only touch still pass the overlap test.
                e.Offset(0.1);

                foreach (Edge o in eME)
                {
                    Point2d pt;
                    bool isOverlap = e.Overlaps(o.Extents);
                    if (isOverlap && SegmentSegment(seg, o.L, out pt))
                    {
                        double dt = seg.Start.Distance(pt);
                        // dt > 1e-06 skips the contact B already rests on, which would otherwise
                        // cut every step to zero. A nearer hit shortens the ray, so later hits
                        // must be nearer still. For example, with v of length 10 and a hit at 4,
                        // length becomes 4 and the ray is cut to 4.
                        if (dt < length && dt > 1e-06)
                        {
                            if (single) return dt;
                            length = dt;
                            s.Length = length;
                            seg = new Line2d(seg.X1, seg.Y1, seg.X1 + s.x, seg.Y1 + s.y);
                            e = seg.Extents;
                        }
                    }
                }
            }

            // A's vertices are tested moving against B, so the ray is reversed. It already carries
            // any shortening from the first pass.
            s = -s;
            foreach (Edge l in eE)
            {
                // No BV is added here because A is already in its own frame.
                Line2d seg = new Line2d(l.Start, l.Start + s);
                Extents2d e = seg.Extents;
                e.Offset(0.1);
                for (int i = 0; i < lMS.Count; ++i)
                {
                    // Handle line intersections
                    Line2d o = lMS[i];
                    Point2d pt;
                    bool isOverlap = e.Overlaps(bbMS[i]);
                    if (isOverlap && SegmentSegment(seg, o, out pt))
                    {
                        double dt = seg.Start.Distance(pt);
                        if (dt < length && dt > 1e-06)
                        {
                            if (single) return dt;
                            length = dt;
                            s.Length = length;
                            seg = new Line2d(seg.X1, seg.Y1, seg.X1 + s.x, seg.Y1 + s.y);
                            e = seg.Extents;
                        }
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// A proper crossing counts first. Failing that, an endpoint of seg2 within 1e-6 of seg1 is
        /// returned as the hit, so grazing contacts are not missed.
        /// </summary>
        private bool SegmentSegment(Line2d seg1, Line2d seg2, out Point2d pt)
        {
            if (Intersect2d.SegmentSegment(seg1, seg2, out pt))
                return true;
            if (seg1.Distance(seg2.Start) < 1e-06)
            {
                pt = seg2.Start;
                return true;
            }
            if (seg1.Distance(seg2.End) < 1e-06)
            {
                pt = seg2.End;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clips bbs to bbm's box before and after moving by v. For example, bbm (0,0)-(1,1) with v
        /// (3,0) sweeps (0,0)-(4,1).
        /// </summary>
        Extents2d OverlapBox(Extents2d bbs, Extents2d bbm, Vector2d v)
        {
            Extents2d aExt = new Extents2d(bbm);
            aExt.Translate(v);
            aExt.Append(bbm);
            return bbs.GetOverlap(aExt);
        }

        /// <summary>
        /// Shows each pair's drawing in turn and erases it before the next one.
        /// </summary>
        void PlotContacts(List<EdgePair> pairs)
        {
            List<LinkListNode<Entity>> ents = new List<LinkListNode<Entity>>();
            foreach (EdgePair ep in pairs)
            {
                ents.AddRange(ep.Plot(this.BV));
                CoreAPI.Redraw();
                CoreAPI.Halt();
                CoreAPI.CurrentDrawing.EraseEntities(ents);
                ents.Clear();
            }
        }

        /// <summary>
        /// A pair's slide, normalised, is kept only if every other valid pair allows it through
        /// IsPossible. This costs O(n²) in the number of pairs.
        /// </summary>
        private List<EdgePair> FindValid(List<EdgePair> pairs)
        {
            List<EdgePair> valid = new List<EdgePair>();
            for (int i = 0; i < pairs.Count; ++i)
            {
                if (pairs[i].Valid)
                {
                    bool isValid = true;
                    Vector2d pv = new Vector2d(pairs[i].V);
                    pv.Normalize();
                    for (int j = 0; j < pairs.Count; ++j)
                    {
                        if (i != j && pairs[j].Valid && !pairs[j].IsPossible(pv, this.BV))
                        {
                            isValid = false;
                            break;
                        }
                    }
                    if (isValid)
                        valid.Add(pairs[i]);
                }
            }
            return valid;
        }

        /// <summary>
        /// Only edges inside the overlap of A's box and B's moved box can touch.
        /// </summary>
        private List<EdgePair> FindPairs()
        {
            Extents2d eA = new Extents2d(gridA.Extents);
            Extents2d eB = new Extents2d(gridB.Extents);
            eB.Translate(this.BV);

            // B's edge boxes are moved by BV once, so the pair loop compares them in A's frame.
            Extents2d overlap = eA.GetOverlap(eB);
            Extents2d translated = new Extents2d(overlap);
            translated.Translate(-this.BV);
            List<Edge> bA = gridA.Collect(overlap);
            List<Edge> bB = gridB.Collect(translated);
            // Translate B!!
            List<Extents2d> eBs = new List<Extents2d>();
            foreach (Edge l in bB)
            {
                Extents2d t = new Extents2d(l.Extents);
                t.Translate(this.BV);
                eBs.Add(t);
            }

            // Check for overlap
            List<EdgePair> pairs = new List<EdgePair>();
            foreach (Edge lA in bA)
            {
                for (int i = 0; i < bB.Count; ++i)
                {
                    if (lA.Extents.Overlaps(eBs[i]))
                    {
                        Edge lB = bB[i];
                        EdgePair ep = new EdgePair(lA, lB, this.BV);
                        // Pairs of any type except None are kept, including those marked not
                        // valid, which FindValid later skips.
                        if (ep.Type != EdgePairType.None)
                            pairs.Add(ep);
                    }
                }
            }
            return pairs;
        }
        /// <summary>
        /// Each arc becomes its start-to-end chord, and chords of length 1e-06 or less are dropped.
        /// The grid cell size is step truncated to int, so 25.7 gives 25. The returned offset puts
        /// B's highest vertex (the rightmost on ties) onto A's lowest by CompareTo. For example,
        /// minA (0,0) and maxB (5,10) give (-5,-10).
        /// </summary>
        private Vector2d RegisterEdges(Poly2d plA, Poly2d plB, double step)
        {
            // A
            Extents2d eA = new Extents2d();
            int curA = 0;
            Point2d minA = null;
            foreach (Arc2d a in plA)
            {
                Line2d l = new Line2d(a.Start, a.End);
                if (l.Length > 1e-06)
                {
                    Edge e = new Edge(l, curA++, true);
                    A.Add(e);
                    if (minA == null || l.Start.CompareTo (minA) < 0)
                        minA = l.Start;
                    eA.Append(e.Extents);
                }
            }
            // The box is padded by 0.001 so edges on its border fall inside the grid.
            eA.Offset(0.001);
            int bDim = (int)step;
            int height = (int)step;
            gridA = new GeometryGrid2d<Edge>(eA, bDim, height);
            for (int i = 0; i < A.Count; ++i)
            {
                // The index wraps, so the first edge's previous edge is the last one.
                A[i].RegisterPrev(A[Calc.Mod(i - 1, A.Count)]);
                gridA.Add(A[i]);
            }
            // B
            int curB = 0;
            Point2d maxB = null;
            Extents2d eB = new Extents2d();
            foreach (Arc2d a in plB)
            {
                Line2d l = new Line2d(a.Start, a.End);
                if (l.Length > 1e-06)
                {
                    Edge e = new Edge(l, curB++, false);
                    B.Add(e);
                    double x = l.X1;
                    double y = l.Y1;
                    if (maxB == null || (y > maxB.y || (y == maxB.y && x > maxB.x)))
                        maxB = new Point2d(x, y);
                    eB.Append(e.Extents);
                }
            }
            eB.Offset(0.001);
            gridB = new GeometryGrid2d<Edge>(eB, bDim, height);
            for (int i = 0; i < B.Count; ++i)
            {
                B[i].RegisterPrev(B[Calc.Mod(i - 1, B.Count)]);
                gridB.Add (B[i]);
            }

            // Calc
            Vector2d v = new Vector2d(0, 0);
            // If either outline has no edge longer than 1e-06, the offset stays (0,0).
            if (minA != null && maxB != null)
                v = minA - maxB;
            return v;
        }
    }
}
