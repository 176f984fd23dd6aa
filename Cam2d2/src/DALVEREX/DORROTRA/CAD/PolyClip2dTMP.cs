/*
 * Computes the Boolean union and intersection of regions built from Poly2d outlines. First every
 * polygon is cut at all crossings: FindIntersections gives length parameters for each polygon, and
 * Split cuts at them. Each piece is then tested once. Its y-monotone edges go into a FastInsideArc
 * interval tree keyed on y. The midpoint of the piece's longest edge is then classified by
 * counting left and right edge crossings to its left on a horizontal line. Pieces that pass get
 * Tag 1 and are chained end to end by Join. Union can first rotate the input to an angle taken
 * from its convex hull, and it rotates the result back.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Threading.Tasks;

namespace DALVEREX.DORROTRA.CAD {
    //https://www.cs.duke.edu/courses/fall06/cps296.1/Papers/Polybool.pdf

    public class PolyClip2dTMP {

        /// <summary>
        /// Both regions' outlines go into one list, so crossings between and within them are found
        /// in a single pass. `split` marks where r2's polygons begin.
        /// </summary>
        public static Region2d Intersect(Region2d r1, Region2d r2) {
            List<Poly2d> polys = new List<Poly2d>();
            foreach (var p in r1) {
                polys.Add(p);
            }
            int split = polys.Count;
            foreach (var p in r2) {
                polys.Add(p);
            }
            var inter = FindIntersections(polys);
            List<Poly2d> split2 = new List<Poly2d>();
            // split_r1 becomes the index in split2 where pieces cut from r2's polygons begin.
            // Pieces before it get set 0, and pieces from it on get set 1.
            int split_r1 = 0;
            for (int i = 0; i < polys.Count; i++) {
                if (i==split)
                    split_r1= split2.Count;
                split2.AddRange(polys[i].Split(inter[i]));
            }


            FastInsideArc fi = new FastInsideArc();
            List<FastInsideArc.FArc> arcs = new List<FastInsideArc.FArc>();

            //Count
            int totidx = 0;
            List<Poly2d> actives = new List<Poly2d>();
            for (int i = 0; i < split2.Count; i++) {
                int set = 0;
                if(i>=split_r1) {
                    set = 1;
                }
                var poly = split2[i];
                poly.Clean();
                // Drops pieces whose ends meet within 1e-06 and that enclose less than 0.0001
                // area. Any remaining piece not longer than 1e-06 is dropped too.
                if (poly.Start.Distance(poly.End) < 1e-06 && poly.Area < 0.0001)
                    continue;
                if (poly.Length > 1e-06) {
                    actives.Add(poly);
                    // Only the y-monotone copy's edges feed the tree. actives keeps the piece
                    // itself, so the output geometry is untouched by this step.
                    Poly2d ph = poly.MakeYMonotone();
                    FastInsideArc.FArc trackarc = null;
                    double maxdist = double.MinValue;
                    for (int j = 0; j < ph.EdgeCount; j++) {
                        // totidx gives every edge of every piece a distinct index, which is the
                        // last tie-breaker in FPos.CompareTo. The longest edge becomes the piece's
                        // probe.
                        var l = fi.Add(ph.Arc(j), totidx++, set);
                        double len = l.Length;
                        if (len>maxdist) {
                            trackarc = l;
                            maxdist = len;
                        }
                    }

                    // arcs stays index-aligned with actives because both are appended only in this
                    // branch.
                    arcs.Add(trackarc);
                }
            }

            for (int i = 0; i < actives.Count; i++) {
                // Pieces have already been cut at the crossings found, so one probe per piece
                // decides whether the whole piece is kept.
                actives[i].Tag = fi.Intersect(arcs[i]) ? 1 : 0;
            }

            Region2d ret = new Region2d();
            for (int i = 0; i < actives.Count; i++) {
                if ((int)actives[i].Tag == 1) {
                    ret.AddRaw(actives[i]);
                }
            }
            ret = Join(ret.Polys);

            return ret;
        }

        #region Unions

        public static Region2d Union(Poly2d poly, bool optimize = false) {
            return Union(new List<Poly2d>() { poly }, optimize);
        }

        public static Region2d Union(Region2d reg, bool optimize = false) {
            return Union(reg.Polys, optimize);
        }

        public static Region2d Union(List<Poly2d> polys, bool optimize = false) {

            double rot = 0.0;
            // With optimize on, the caller's polygons are rotated in place. Only the returned
            // region is rotated back at the end.
            if (optimize)
                rot = OptimizeForUnion(polys, rot);


            // This is the same split, probe and join pipeline as Intersect, but with a single set
            // and KeepEdgeUnion as the test.
            var inter = FindIntersections(polys);
            List<Poly2d> split2 = new List<Poly2d>();
            for (int i = 0; i < polys.Count; i++) {
                split2.AddRange(polys[i].Split(inter[i]));
            }
            FastInsideArc fi = new FastInsideArc();
            List<FastInsideArc.FArc> checkarcs = new List<FastInsideArc.FArc>();

            //Count
            int totidx = 0;
            List<Poly2d> active = new List<Poly2d>();
            foreach (var poly in split2) {
                poly.Clean();
                if (poly.Start.Distance(poly.End) < 1e-06 && poly.Area < 0.0001)
                    continue;
                if (poly.Length > 1e-06) {
                    active.Add(poly);
                    Poly2d ph = poly.MakeYMonotone();
                    FastInsideArc.FArc trackarc = null;
                    double maxdist = double.MinValue;
                    for (int i = 0; i < ph.EdgeCount; i++) {
                        var l = fi.Add(ph.Arc(i), totidx++);
                        double len = l.Length;
                        if (len>maxdist) {
                            trackarc = l;
                            maxdist = len;
                        }
                    }

                    checkarcs.Add(trackarc);
                }
            }

            if (optimize) {
                // Construct runs once on this thread before the concurrent queries. Each loop body
                // writes only the Tag of its own piece.
                fi.Construct();
                Parallel.For(0, active.Count, (int i) => 
                    {
                        active[i].Tag = fi.Union(checkarcs[i]) ? 1 : 0;
                    });
            } else {
                for (int i = 0; i < active.Count; i++) {
                    active[i].Tag = fi.Union(checkarcs[i]) ? 1 : 0;
                }
            }

            Region2d ret = new Region2d();
            for (int i = 0; i < active.Count; i++) {
                if ((int)active[i].Tag == 1) {
                    ret.AddRaw(active[i]);
                }
            }
            ret = Join(ret.Polys);
            if (optimize) {
                ret.Rotate(-rot);
            }
            return ret;
        }

        /// <summary>
        /// Chains pieces greedily. Starting from the first remaining piece, it keeps appending
        /// whichever piece starts nearest to the chain's current end. It emits the chain when the
        /// chain closes on itself or no start is near enough. The input list is emptied as pieces
        /// are used.
        /// </summary>
        private static Region2d Join(List<Poly2d> polys) {
            Region2d ret = new Region2d();
            while (polys.Count > 0) {
                var cur = polys[0];
                polys.RemoveAt(0);
                bool done = false;
                while (true) {
                    // Squared gap between the chain's end and its own start. It is weighed against
                    // the nearest other start to choose between closing and extending.
                    double dist = cur.End.SquaredDistance(cur.Start);
                    if (polys.Count <= 0) {
                        if (cur.EdgeCount > 1) {
                            cur.TryClose(0.001);

                            if (cur.IsLongerThan(1e-06)) {
                                ret.Add(cur);
                            }
                        }
                        done = true;
                        break;
                    }
                    int best = FindNext(cur.End, 0, polys);
                    double nextdist = cur.End.SquaredDistance(polys[best].Start);
                    // If the chain's own start is strictly nearer than every other start, the
                    // chain is closed and emitted. On a tie, for example both 0, joining wins.
                    if (dist<nextdist) {
                        if (cur.EdgeCount > 1) {
                            cur.TryClose(0.001);
                            if (cur.IsLongerThan(1e-06))
                                ret.Add(cur);
                        }
                        done = true;
                        break;
                    }
                    // The threshold applies to squared distance. A gap of 0.03 gives 0.0009 and is
                    // joined; a gap of 0.032 gives about 0.00102 and ends the chain open.
                    if (nextdist>=0.001) {
                        break;
                    }
                    cur.Add(polys[best]);
                    cur.TryClose();
                    polys.RemoveAt(best);
                }

                // A chain stopped by a gap is emitted open, provided it has more than one edge and
                // is longer than 1e-06.
                if (!done && cur.IsLongerThan(1e-06) && cur.EdgeCount > 1) {
                    ret.Add(cur);
                }
                
            }
            return ret;
        }

        //doesnt take dir into account
        private static int FindNext(Point2d end, double endang, List<Poly2d> polys) {
            // Scans linearly for the start nearest to end by squared distance, returning early
            // once the best so far is exactly zero. polys must be non-empty, which Join checks
            // before calling.
            int i = 0;
            double dist = end.SquaredDistance(polys[i].Start);
            for (int j = 1; j < polys.Count; j++) {
                if (dist<=0) {
                    return i;
                }
                double dist2 = end.SquaredDistance(polys[j].Start);
                if ( dist2<dist) {
                    i = j;
                    dist = dist2;
                }
            }
            return i;
        }

        /// <summary>
        /// Rotates so the first edge of the hull from Calc.RotatingCalipers lies along the x axis.
        /// It adds a quarter turn if the hull is then wider than tall, plus 0.01 rad so that edge
        /// is not exactly horizontal. The total is applied to every input polygon and returned; the
        /// incoming rot value is overwritten.
        /// </summary>
        private static double OptimizeForUnion(List<Poly2d> polys, double rot) {
            List<Point2d> pts = new List<Point2d>();
            foreach (var p in polys) {
                for (int i = 0; i < p.NodeCount; i++) {
                    pts.Add(p.Points[i]);
                }
            }
            Poly2d convex = Calc.RotatingCalipers(pts);
            rot = -convex.Arc(0).StartTangent;
            convex.Rotate(rot);
            Extents2d e = convex.Extents;
            if (e.Width > e.Height) {
                rot += Math.PI * 0.5;
                convex.Rotate(Math.PI * 0.5);
            }
            rot += 0.01;
            foreach (var p in polys) {
                p.Rotate(rot);
            }

            return rot;
        }

        #endregion

        #region Intersections

        /// <summary>
        /// Returns one list per input polygon, index-aligned with polys, holding the length
        /// parameters in 0..1 where that polygon meets itself or another polygon. A list can hold
        /// the same value more than once.
        /// </summary>
        private static List<List<double>> FindIntersections(List<Poly2d> polys) {
            OverScan2d<ParametricPolyArc> ap = new OverScan2d<ParametricPolyArc>();
            List<List<double>> res = new List<List<double>>();
            int idx = 0;
            for (int i = 0; i < polys.Count; i++) {
                polys[i].Clean();
                res.Add(new List<double>());
                double total = 0;
                double fulllen = polys[i].Length;
                bool closed = polys[i].Closed;
                int segcnt = polys[i].EdgeCount;
                for (int j = 0; j < polys[i].EdgeCount; j++) {
                    Arc2d l = polys[i].Arc(j);
                    // Each edge spans a share of the polygon's length. For example, edges of
                    // length 2, 3 and 5 get the ranges 0..0.2, 0.2..0.5 and 0.5..1.
                    double start = total / fulllen;
                    total += l.Length;
                    double end = total / fulllen;
                    ParametricPolyArc parc = new ParametricPolyArc(l, start, end, j, i, closed, segcnt);
                    ap.Add(parc, idx++, 1e-06);
                }
            }
            ap.FindOverlaps((ParametricPolyArc a1, ParametricPolyArc a2) => {
                //ignore end overlap
                if (a1.PolyIndex == a2.PolyIndex) {
                    bool closed = a1.closed;
                    int numseg = a1.numseg;
                    bool swap = false;
                    // For pairs from the same polygon, a1 is made the earlier edge so IsNextEdge
                    // can recognise neighbours. On a closed polygon the last edge counts as coming
                    // before edge 0, so with 4 closed edges the pair (0,3) becomes a1=3, a2=0.
                    if (closed && a1.EdgeIndex==0 && a2.EdgeIndex==numseg-1) {
                        swap = true;
                    } else if (closed && a2.EdgeIndex==0 && a1.EdgeIndex==numseg-1) {
                        swap = false;
                    } else if (a1.EdgeIndex>a2.EdgeIndex) {
                        swap = true;
                    }
                    if (swap) {
                        ParametricPolyArc t = a1;
                        a1 = a2;
                        a2 = t;
                    }
                }
                var interspts = Intersect2d.ArcArc(a1, a2);
                // Only when there is no true crossing, endpoints lying within 1e-06 of the other
                // arc are used instead. A start point shared by both arcs is then added twice.
                if (interspts.Count <= 0) {
                    //in case they share points
                    if (a1.Distance(a2.Start) < 1e-06)
                        interspts.Add(a2.Start);
                    if (a1.Distance(a2.End) < 1e-06)
                        interspts.Add(a2.End);
                    if (a2.Distance(a1.Start) < 1e-06)
                        interspts.Add(a1.Start);
                    if (a2.Distance(a1.End) < 1e-06)
                        interspts.Add(a1.End);
                }
                foreach (var p in interspts) {
                    double t1 = ArcParam(a1, p);
                    double t2 = ArcParam(a2, p);

                    // t1 and t2 run 0..1 along each arc and are mapped into the edge's range. For
                    // example, t1 = 0.5 on an edge spanning 0.2..0.5 gives 0.35.
                    double x = (a1.StartParamInPoly) + (a1.EndParamInPoly - a1.StartParamInPoly) * t1;
                    double y = (a2.StartParamInPoly) + (a2.EndParamInPoly - a2.StartParamInPoly) * t2;


                    // The vertex shared by consecutive edges is not a crossing. For the wrapped
                    // pair (a1 last edge, a2 edge 0) this is parameter 1.
                    if (a1.IsNextEdge(a2) && Calc.Equals(x, a1.EndParamInPoly)) {
                        continue;//skip common edges
                    }

                    res[a1.PolyIndex].Add(x);
                    res[a2.PolyIndex].Add(y);
                }
                return false;
            });
            return res;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Gives the fraction of the arc's length from its start to pt. Lines use Param directly;
        /// curved arcs measure a copy trimmed to end at pt, so a point a quarter of the way along
        /// gives 0.25.
        /// </summary>
        private static double ArcParam(Arc2d a, Point2d pt) {
            if (a.Linear) {
                return a.Param(pt);
            }
            Arc2d temp = new Arc2d(a);
            temp.SetEnd(pt);
            return temp.Length / a.Length;
        }

        /// <summary>
        /// On a closed polygon, parameters 0 and 1 are the same point, so a difference of 1 also
        /// counts as equal.
        /// </summary>
        private static bool ParameterEquals(double t0, double t1, bool closed) {
            if (Calc.Equals(t0, t1))
                return true;
            if (closed && Calc.Equals(Math.Abs(t1 - t0), 1)) {
                return true;
            }
            return false;
        }

        #endregion


        #region Support Classes
        /// <summary>
        /// Copy of one polygon edge that carries its length-parameter range within the polygon and
        /// its edge and polygon indices. It also holds the polygon's closed flag and edge count for
        /// wrap-around checks.
        /// </summary>
        internal class ParametricPolyArc : Arc2d {
            public double StartParamInPoly;
            public double EndParamInPoly;
            public int EdgeIndex;
            public int PolyIndex;
            public bool closed;
            public int numseg;
            public ParametricPolyArc(Arc2d arc, double par1, double par2, int index, int polyindex, bool closed, int numseg) :
                base(arc) {
                this.StartParamInPoly = par1;
                this.EndParamInPoly = par2;
                this.EdgeIndex = index;
                this.PolyIndex = polyindex;
                this.closed = closed;
                this.numseg = numseg;
            }

            /// <summary>
            /// True when a2 directly follows this edge in the same polygon, including the step from
            /// the last edge to edge 0 on a closed polygon.
            /// </summary>
            internal bool IsNextEdge(ParametricPolyArc a2) {
                if (a2.PolyIndex != PolyIndex)
                    return false;
                if (a2.EdgeIndex == EdgeIndex + 1)
                    return true;
                if (closed && EdgeIndex == numseg-1 && a2.EdgeIndex == 0) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps edges in an interval tree over their padded y ranges, so a horizontal probe at
        /// some y only visits edges whose range covers it.
        /// </summary>
        internal class FastInsideArc {
            IntervalTree<FArc> ty = new IntervalTree<FArc>();
            public FastInsideArc() {
            }

            public FArc Add(Arc2d arc, int idx= -1, int set=0) {
                FArc farc = new FArc(arc,idx,set);
                Extents2d e = farc.Extents;
                // The 1e-06 padding gives horizontal edges a non-empty y range.
                ty.Add(farc, e.Bottom - 1e-06, e.Top + 1e-06);
                return farc;
            }

            public void Construct() {
                ty.Construct();
            }
            /// <summary>
            /// Even-odd test: each edge found at pnt.y can toggle contain depending on its side and
            /// direction. A point within 1e-06 of any edge counts as INSIDE.
            /// </summary>
            public Contain Contains(Point2d pnt) {
                List<FArc> carcs = ty.Find(pnt.y);
                bool contain = false;
                for (int i = 0; i < carcs.Count; i++) {
                    if (carcs[i].Distance(pnt) < 1e-06) //while this should be intersect
                        return Contain.INSIDE; //we wont get to adjust it so appeasing it counts as +- eps
                    var a = carcs[i];
                    Direction dir;
                    // Direction is POSITIVE going up, or going right when the edge is horizontal.
                    // sd and dir are compared by their integer enum values.
                    if (a.Y2 > a.Y1 || (a.Y1 == a.Y2 && a.X2 > a.X1))
                        dir = Direction.POSITIVE;
                    else
                        dir = Direction.NEGATIVE;
                    Side sd = pnt.Side(a.Start, a.End);

                    if (a.Linear) {
                        if ((int)sd != (int)dir)
                            continue;
                        // The half-open y range [low, high) means a vertex shared by two edges
                        // toggles contain for only one of them.
                        if ((pnt.y >= a.Y1 && pnt.y < a.Y2) || (pnt.y >= a.Y2 && pnt.y < a.Y1))
                            contain = !contain;
                        continue;
                    }

                    if (a.Y1 == a.Y2) {
                        //a.Distance will not detect. Could do a y1=y2 && inside x1x2 check... and + 1e-6? 
                        if (a.SegmentContains(pnt)) { //carefull of -+ 1e-6;; sanity good enough
                            contain = !contain;
                        } else if (a.Direction != dir && ((a.X1 < pnt.x && pnt.x < a.X2) || (a.X2 < pnt.x && pnt.x < a.X1))
                        && a.Y1 == pnt.y) {
                            //original test, now does same as the above
                            contain = !contain;
                        }
                    } else if (sd == Side.COLINEAR) {
                        if (a.Direction == dir && (pnt - a.Start).DirectionalWith(-(pnt - a.End), 1e-06)) {
                            contain = !contain;

                        }
                    } else if ((int)sd == (int)dir) {
                        //defer push down/left over higher points
                        if ((pnt.y >= a.Y1 && pnt.y < a.Y2) || (pnt.y >= a.Y2 && pnt.y < a.Y1)) {
                            if (!a.SegmentContains(pnt))
                                contain = !contain;
                        } else {
                            if (a.SegmentContains(pnt)) //on or right bias
                                contain = !contain;
                        }
                    } else {
                        if (a.SegmentContains(pnt)) //on or right bias
                            contain = !contain;
                    }
                }
                if (!contain) {
                    return Contain.OUTSIDE;
                }
                return Contain.INSIDE;

            }

            /// <summary>
            /// One edge's crossing of the probe's horizontal line. It records the x position, a
            /// direction angle, whether it is a left (downward-running) edge, the global index and
            /// the set.
            /// </summary>
            internal class FPos : IComparable {
                public double x;
                public double ang;
                public bool leftedge;
                int idx;
                public int set;
                public FPos(double x, bool leftedge, int idx, double ang, int set=0) {
                    this.x = x;
                    this.leftedge = leftedge;
                    this.idx = idx;
                    this.ang = ang;
                    this.set = set;
                }

                /// <summary>
                /// Horizontal edges take their midpoint x and are left edges when they run toward
                /// -x. Other edges count at an endpoint's y only if that endpoint is their lower
                /// end. forceadd counts the edge anyway, and null means it does not count.
                /// </summary>
                public static FPos Classify(FArc a, Point2d pt, int idx, bool forceadd = false) {
                    double y = pt.y;
                    double x = pt.x - 1e-06;
                    if (Calc.Equals(a.Y1, a.Y2)) {
                        bool l = a.X2 < a.X1;
                        return new FPos((a.X1 + a.X2) * 0.5, l,
                            idx, l ? Math.PI : 0, a.set);
                    }
                    bool eject = false;
                    if (Calc.Equals(y, a.Y1)) {
                        eject = y < a.Y2;
                    } else if (Calc.Equals(y, a.Y2)) {
                        eject = y < a.Y1;
                    } else {
                        eject = true;
                    }
                    if (forceadd || eject) {
                        // An edge whose box lies wholly left of pt.x - 1e-06 is placed at its left
                        // bound; otherwise it is placed at GetX(y).
                        double xx = a.bb.Right < x ? a.bb.Left : a.GetX(y);
                        double angle = a.Start.Angle(a.End);
                        if (angle> Math.PI) {
                            angle -= Math.PI;
                        }

                        return new FPos(xx, (a.Y2 < a.Y1), idx, angle, a.set);
                    }
                    return null;
                }


                /// <summary>
                /// Crossings within 0.0001 in x are ties. Among ties, left edges sort first, then
                /// the larger angle, then the lower idx.
                /// </summary>
                public int CompareTo(object obj) {
                    double eps = 0.0001;
                    FPos b = obj as FPos;
                    if ( Calc.Equals(this.x, b.x,eps) ) {
                        if (leftedge && !b.leftedge)
                            return -1;
                        else if (!leftedge && b.leftedge)
                            return 1;
                        if (ang<b.ang)
                            return 1;
                        else if (ang > b.ang)
                            return -1;
                        return idx.CompareTo(b.idx);

                    } else if (this.x<b.x) {
                        return -1;
                    } else {
                        return 1;
                    }
                }

                /// <summary>
                /// totcnt is the net count of left minus right edges before this one. A left edge
                /// is kept only with 0 and a right edge only with 1. For example, a left edge with
                /// another shape's left edge before it gets 1 and is dropped.
                /// </summary>
                public bool KeepEdgeUnion(int totcnt) {
                    if (leftedge && totcnt == 0)
                        return true;
                    if (!leftedge && totcnt == 1)
                        return true;
                    return false;
                }
                /// <summary>
                /// cnt1 and cnt2 are the net counts for set 0 and set 1. A set-0 left edge needs
                /// cnt1 of 0 and cnt2 above 0, and a set-0 right edge needs cnt1 of 1 and cnt2
                /// above 0. Set-1 edges use the same rules with the two counts swapped.
                /// </summary>
                public bool KeepEdgeIntersect(int cnt1, int cnt2) {
                    if (set == 0 && leftedge && cnt1 == 0 && cnt2 > 0)
                        return true;
                    if (set == 1 && leftedge && cnt1 > 0 && cnt2 == 0)
                        return true;
                    if (set == 0 && !leftedge && cnt1 == 1 && cnt2 > 0)
                        return true;
                    if (set == 1 && !leftedge && cnt1 > 0 && cnt2 == 1)
                        return true;
                    return false;
                }
            }

            /// <summary>
            /// Edge copy with its extents cached at construction, plus its global index and its set
            /// (0 or 1).
            /// </summary>
            public class FArc : Arc2d {
                public Extents2d bb;
                public int idx;
                public int set;
                //local to fiarc only
                public FArc(Arc2d a, int idx, int set = 0) : base(a) {
                    this.bb = this.Extents;
                    this.idx = idx;
                    this.set = set;
                }
            }
            /// <summary>
            /// Probes at fa's midpoint, with fa's own forced crossing x as the probe x. Every other
            /// edge found at that y adds +1 if it is a left edge or -1 if it is a right edge,
            /// provided its box does not start beyond x + 0.0001 and it sorts at or before fa. The
            /// net count feeds KeepEdgeUnion.
            /// </summary>
            public bool Union(FArc fa) {
                Point2d pt = fa.MidPoint;
                bool edgecol = Calc.Equals(fa.Y1, fa.Y2);
                CadAPI.AddPoint(pt, CadColor.Red);
                CadAPI.AddArc(fa, CadColor.Cyan);
                CadAPI.AddLine(new Line2d(pt,new Point2d(pt.x-100,pt.y)),CadColor.Cyan);
                CoreAPI.Redraw();
                CoreAPI.Halt();
                var rem = ty.Find(pt.y);
                var zero = FPos.Classify(fa, pt, fa.idx, true);
                pt.x = zero.x;
                int count = 0;

                for (int i = 0; i < rem.Count; i++) {
                    if (rem[i] == fa || rem[i].bb.Left>pt.x+0.0001) {
                        continue;
                    }
                    if (Calc.Equals(rem[i].Y1, rem[i].Y2)) {
                        // Horizontal edges only count when fa is horizontal too and the edge
                        // strictly straddles the probe x.
                        if (edgecol && rem[i].bb.Left < pt.x && rem[i].bb.Right > pt.x) {
                           var cur = FPos.Classify(rem[i], pt, rem[i].idx);
                            if (zero.CompareTo(cur) >= 0)
                                count += cur.leftedge ? 1 : -1;
                        }
                    } else {
                        var cur = FPos.Classify(rem[i], pt, rem[i].idx);
                        // Edges that Classify drops, and crossings to the right of the probe, do
                        // not count.
                        if (cur!=null&&cur.x<=pt.x+0.0001) {
                            CadAPI.AddPoint(new Point2d(cur.x, pt.y),CadColor.Yellow);
                            CoreAPI.Redraw();
                            CoreAPI.Halt();

                            if (zero.CompareTo(cur) >= 0)
                                count += cur.leftedge ? 1 : -1;
                        }
                    }
                }
                return zero.KeepEdgeUnion(count);


            }


            /// <summary>
            /// Same scan as Union, but the net count is kept separately for each set so
            /// KeepEdgeIntersect can compare the edge's own set against the other.
            /// </summary>
            public bool Intersect(FArc fa) {
                Point2d pt = fa.MidPoint;
                bool edgecol = Calc.Equals(fa.Y1, fa.Y2);
                var rem = ty.Find(pt.y);
                var zero = FPos.Classify(fa, pt, fa.idx, true);
                pt.x = zero.x;
                int count1 = 0;
                int count2 = 0;
                for (int i = 0; i < rem.Count; i++) {
                    if (rem[i] == fa || rem[i].bb.Left > pt.x + 0.0001) {
                        continue;
                    }
                    if (Calc.Equals(rem[i].Y1, rem[i].Y2)) {
                        if (edgecol && rem[i].bb.Left < pt.x && rem[i].bb.Right > pt.x) {
                            var cur = FPos.Classify(rem[i], pt, rem[i].idx);
                            if (zero.CompareTo(cur) >= 0)
                                if (cur.set == 0)
                                    count1 += cur.leftedge ? 1 : -1;
                                else
                                    count2 += cur.leftedge ? 1 : -1;
                        }
                    } else {
                        var cur = FPos.Classify(rem[i], pt, rem[i].idx);
                        if (cur != null && cur.x <= pt.x + 0.0001) {
                            if (zero.CompareTo(cur) >= 0)
                                if (cur.set == 0)
                                    count1 += cur.leftedge ? 1 : -1;
                                else
                                    count2 += cur.leftedge ? 1 : -1;
                        }
                    }
                }
                return zero.KeepEdgeIntersect(count1, count2);
            }
        }
        #endregion
    }
}
