/*
 * Computes a no-fit polygon by orbiting: polygon B, with each input segment replaced by the
 * straight line from its start to its end, is placed touching polygon A and slid around it, while
 * the path of a reference point is recorded. Coordinates are held as Rat64, so side tests and
 * intersections compare exactly. Each step of NFPArc finds touching A-B edge pairs with
 * EdgePair.Classify and drops slide directions that another contact forbids. It then picks the
 * first remaining direction by angle and shortens it where a vertex of one polygon would cross an
 * edge of the other. The shared state is BV, B's current offset, which every step reads and
 * CalcNFP advances; RegisterEdges must fill the edge lists, grids and Prev links before the loop
 * starts.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.Nest3
{
    /// <summary>
    /// A point or vector with mutable public coordinates; CalcNFP and TrimTranslation change x and
    /// y in place, so copy one with the RatPoint(RatPoint) constructor before keeping it.
    /// </summary>
    public class RatPoint : IComparable
    {
        public Rat64 x;
        public Rat64 y;

        public RatPoint(Rat64 x, Rat64 y)
        {
            this.x = x;
            this.y = y;
        }
        public RatPoint(RatPoint pt)
        {
            x = pt.x;
            y = pt.y;
        }
        public RatPoint(Point2d pt)
        {
            x = (Rat64)pt.x;
            y = (Rat64)pt.y;
        }

        public Rat64 SquaredDistance(RatPoint pt)
        {
            Rat64 dx = pt.x - x;
            Rat64 dy = pt.y - y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Returns x*x + y*y, the squared length, and callers compare it only with other squared
        /// values, such as minpos in TrimTranslation and the collinear tie in IsBefore.
        /// </summary>
        public Rat64 Length
        {
            get
            {
                return x * x + y * y;
            }
        }

        /// <summary>
        /// Orders by y first, then by x, so the smallest point is the lowest and, among equal y,
        /// the leftmost; (5,0) sorts before (1,2) because 0 &lt; 2. obj must be a RatPoint.
        /// </summary>
        public int CompareTo(Object obj)
        {
            RatPoint pt = obj as RatPoint;
            if (y == pt.y)
            {
                if (x < pt.x) return -1;
                else if (x > pt.x) return 1;
                else return 0;
            }
            else
            {
                if (y < pt.y) return -1;
                else return 1;
            }
        }

        /// <summary>
        /// Numbers the quadrants counterclockwise from the positive x axis: 0 for x&gt;=0 and
        /// y&gt;=0, 1 for x&lt;0 and y&gt;=0, 2 when both are negative, 3 for x&gt;=0 and y&lt;0.
        /// Axis points follow the &gt;= tests, so (0,-1) is in 3 and (-1,0) is in 1.
        /// </summary>
        private int Quadrant
        {
            get
            {
                if (x >= (Rat64)0)
                {
                    if (y >= (Rat64)0) return 0;
                    else return 3;
                }
                else
                {
                    if (y >= (Rat64)0) return 1;
                    else return 2;
                }
            }
        }

        /// <summary>
        /// True when this vector comes no later than pt counterclockwise from the positive x axis:
        /// a lower quadrant wins, within one quadrant this wins if pt lies to its left, and for
        /// collinear vectors the longer or equal one wins. Example: (1,0) against (1,1) are both in
        /// quadrant 0, SideOf gives a = 1 and b = 0, so the result is Left and true.
        /// </summary>
        internal bool IsBefore(RatPoint pt)
        {
            int quad1 = Quadrant;
            int quad2 = pt.Quadrant;
            if (quad1 < quad2) return true;
            if (quad1 > quad2) return false;
            Side side = SideOf(pt);
            if (side == Side.Zero) return Length >= pt.Length;
            else return side == Side.Left; ;
        }

        /// <summary>
        /// The negations cancel, so a - b is the cross product x*pt.y - y*pt.x; positive means pt
        /// is counterclockwise from this vector, negative clockwise, and zero parallel or opposite.
        /// </summary>
        public Side SideOf(RatPoint pt)
        {
            Rat64 a = (-(x) * -(pt.y));
            Rat64 b = (-(y) * -(pt.x));
            if (a == b) return Side.Zero;
            else if (a > b) return Side.Left;
            else return Side.Right;
        }
    }

    /// <summary>
    /// A directed segment from p1 to p2, with left and right judged looking from p1 toward p2. Only
    /// RegisterPrev sets Prev and Corner, and the copy constructor leaves them unset.
    /// </summary>
    public class RatLine : IExtents2d
    {
        public RatPoint p1;
        public RatPoint p2;
        public RatLine Prev;
        public bool Corner;

        public RatLine(RatLine l)
        {
            p1 = new RatPoint(l.p1);
            p2 = new RatPoint(l.p2);
        }

        public RatLine(Rat64 x1, Rat64 y1, Rat64 x2, Rat64 y2)
        {
            p1 = new RatPoint(x1, y1);
            p2 = new RatPoint(x2, y2);
        }

        public RatLine(Point2d p1, Point2d p2)
        {
            this.p1 = new RatPoint(p1);
            this.p2 = new RatPoint(p2);
        }

        /// <summary>
        /// Projects pt onto the infinite line and returns t, where p1 gives 0 and p2 gives 1.
        /// Because dy is stored as p1.y - p2.y, num equals (pt - p1) dot (p2 - p1). Example: p1
        /// (0,0), p2 (4,0), pt (1,3) gives u 16, num 4, t 0.25. u is zero only for a zero-length
        /// line, and RegisterEdges keeps only lines with positive squared length.
        /// </summary>
        public Rat64 Param(RatPoint pt)
        {
            Rat64 dx = p2.x - p1.x;
            Rat64 dy = p1.y - p2.y;
            Rat64 u = dx * dx + dy * dy;
            Rat64 num = (p1.y - pt.y) * dy - (p1.x - pt.x) * dx;
            Rat64 t = num / u;
            return t;
        }
        /// <summary>
        /// a - b is the cross product of (p2 - p1) and (pt - p1), so Left means pt is
        /// counterclockwise of the direction from p1 to p2. Example: p1 (0,0), p2 (1,0), pt (0,1)
        /// gives a = 1 and b = 0, so the result is Left.
        /// </summary>
        public Side SideOf(RatPoint pt)
        {
            Rat64 a = (p1.x - p2.x) * (p1.y - pt.y);
            Rat64 b = (p1.y - p2.y) * (p1.x - pt.x);
            if (a == b) return Side.Zero;
            else if (a > b) return Side.Left;
            else return Side.Right;
        }

        /// <summary>
        /// d is the cross product of the two directions with its sign flipped, so it is zero for
        /// parallel or collinear segments, and then null is returned. r is the position along this
        /// segment and s the position along l2, both required in [0,1], so touching endpoints
        /// count. Example: (0,0)-(2,0) against (1,-1)-(1,1) gives d = -4, r = s = 0.5 and the point
        /// (1,0).
        /// </summary>
        public RatPoint Intersect(RatLine l2)
        {
            Rat64 d = p1.x * (l2.p2.y - l2.p1.y) + p2.x * (l2.p1.y - l2.p2.y) + l2.p2.x * (p2.y - p1.y) + l2.p1.x * (p1.y - p2.y);
            if (d.A != 0)
            {
                Rat64 r = (p1.x * (l2.p2.y - l2.p1.y) + l2.p1.x * (p1.y - l2.p2.y) + l2.p2.x * (l2.p1.y - p1.y)) / d;
                if (r >= Rat64.Zero && r <= Rat64.One)
                {
                    Rat64 s = -(p1.x * (l2.p1.y - p2.y) + p2.x * (p1.y - l2.p1.y) + l2.p1.x * (p2.y - p1.y)) / d;
                    if (s >= Rat64.Zero && s <= Rat64.One)
                    {
                        return new RatPoint(p1.x + r * (p2.x - p1.x), p1.y + r * (p2.y - p1.y));
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// True when pt is collinear with the segment and its projection t lies in [0,1], so both
        /// endpoints count as on the segment.
        /// </summary>
        public bool IsOn(RatPoint pt)
        {
            if (SideOf(pt) == Side.Zero)
            {
                Rat64 t = Param(pt);
                if (t >= Rat64.Zero && t <= Rat64.One) return true;
            }
            return false;
        }
        public Rat64 SquaredLength
        {
            get
            {
                Rat64 dy = p1.y - p2.y;
                Rat64 dx = p1.x - p2.x;
                return dx * dx + dy * dy;
            }
        }
        /// <summary>
        /// Left and Right both accept collinear points, so in IsPossible and TrimTranslation a move
        /// that runs along an edge passes either test.
        /// </summary>
        public bool Left(RatPoint pt)
        {
            return SideOf(pt) != Side.Right;
        }
        public bool Right(RatPoint pt)
        {
            return SideOf(pt) != Side.Left;
        }
        /// <summary>
        /// Moves the endpoint objects in place; Classify translates a copy made with
        /// RatLine(RatLine), which creates new points, so B's registered lines keep their own
        /// coordinates.
        /// </summary>
        public void Translate(RatPoint v)
        {
            p1.x += v.x;
            p1.y += v.y;
            p2.x += v.x;
            p2.y += v.y;
        }

        /// <summary>
        /// The box is built from doubles, so grid and overlap tests are approximate while the Rat64
        /// side and intersection tests stay exact.
        /// </summary>
        public Extents2d Extents
        {
            get
            {
                return new Extents2d((double)p1.x, (double)p1.y, (double)p2.x, (double)p2.y);
            }
        }

        /// <summary>
        /// Corner becomes true when prev.p1 lies left of or on this line; when prev ends at this
        /// line's p1, that means the outline turns left or runs straight there. TrimTranslation
        /// reads Corner and Prev to choose which start vertices to cast.
        /// </summary>
        internal void RegisterPrev(RatLine prev)
        {
            Prev = prev;
            // Determine if we are in a corner
            Corner = Left(prev.p1);
        }
    }

    /// <summary>
    /// One contact between an edge A of the fixed polygon and an edge B of the moving polygon,
    /// judged with B shifted by its offset. Pt is the contact point in A's frame, V is a candidate
    /// slide vector, and Type records which ends meet and on which side B's other end lies.
    /// </summary>
    internal class EdgePair
    {
        public RatLine A;
        public RatLine B;
        public RatPoint Pt;
        public bool Valid;
        public RatPoint V; // Vector to point
        public EdgePairType Type = EdgePairType.None;

        public EdgePair() { }
        public EdgePair(RatLine a, RatLine b, RatPoint bv)
        {
            A = a;
            B = b;
            Classify(bv);
        }

        /// <summary>
        /// Tests whether sliding by v keeps this contact from pushing into either polygon. a is Pt
        /// moved by v in A's frame, and b is the same point shifted back by bv, so B's untranslated
        /// line can be tested directly. None accepts every move, and any unlisted Type refuses it.
        /// </summary>
        public bool IsPossible(RatPoint v, RatPoint bv)
        {
            RatPoint a = new RatPoint(Pt.x + v.x, Pt.y + v.y);
            RatPoint b = new RatPoint(a.x - bv.x, a.y - bv.y);
            switch (Type)
            {
                case EdgePairType.EndEndLeft:
                    return A.Left(a) || B.Left(b);
                case EdgePairType.EndEndRight:
                    return A.Right(a) || B.Right(b);
                case EdgePairType.EndStartLeft:
                    return A.Left(a) || B.Right(b);
                case EdgePairType.EndStartRight:
                    return A.Right(a) || B.Left(b);
                case EdgePairType.None:
                    return true;
                case EdgePairType.OnA:
                    return A.Right(a);
                case EdgePairType.OnB:
                    return B.Left(b);
                case EdgePairType.Parallell:
                    return A.Right(a);
                case EdgePairType.StartEndLeft:
                    return A.Left(a) || B.Right(b);
                case EdgePairType.StartEndRight:
                    return A.Right(a) || B.Left(b);
                case EdgePairType.StartStartLeft:
                    return A.Left(a) || B.Left(b);
                case EdgePairType.StartStartRight:
                    return A.Right(a) || B.Right(b);
            }
            return false;
        }

        /// <summary>
        /// Checks in order for shared end points, start/end combinations, B's translated end lying
        /// on A (OnA), and A's end lying on B (OnB); the first match wins and no match leaves Valid
        /// false with Type None. V either follows A from Pt to A.p2 or runs from B's translated end
        /// back to Pt. Example: A (0,0)-(4,0) and B translated to (2,-1)-(2,0) give OnA, Pt (2,0)
        /// and V (2,0).
        /// </summary>
        public void Classify(RatPoint bv)
        {
            RatLine r = new RatLine(B);
            r.Translate(bv);
            RatLine r2 = new RatLine(r);
            if (A.p2 == r2.p2)
            {
                Pt = A.p2;
                if (A.SideOf(r2.p1) == Side.Left) Type = EdgePairType.EndEndLeft; else Type = EdgePairType.EndEndRight;
                Valid = false;
            }
            else if (A.p1.CompareTo(r2.p2) == 0)
            {
                Pt = A.p1;
                if (A.SideOf(r2.p1) == Side.Left)
                {
                    Valid = false;
                    Type = EdgePairType.StartEndLeft;
                }
                else
                {
                    Valid = true;
                    V = new RatPoint(A.p2.x - Pt.x, A.p2.y - Pt.y);
                    Type = EdgePairType.StartEndRight;
                }
            }
            else if (A.p2.CompareTo(r2.p1) == 0)
            {
                Pt = A.p2;
                if (A.SideOf(r2.p2) == Side.Left)
                {
                    Valid = false;
                    Type = EdgePairType.EndStartLeft;
                }
                else
                {
                    Valid = true;
                    V = new RatPoint(Pt.x - r2.p2.x, Pt.y - r2.p2.y);
                    Type = EdgePairType.EndStartRight;
                }
            }
            else if (A.p1.CompareTo(r2.p1) == 0)
            {
                Pt = A.p1;
                if (A.SideOf(r2.p2) == Side.Left)
                {
                    Valid = true;
                    V = new RatPoint(Pt.x - r2.p2.x, Pt.y - r2.p2.y);
                    Type = EdgePairType.StartStartLeft;
                }
                else
                {
                    Valid = true;
                    V = new RatPoint(A.p2.x - Pt.x, A.p2.y - Pt.y);
                    Type = EdgePairType.StartStartRight;
                }
            }
            else if (A.IsOn(r2.p2))
            {
                Valid = true;
                Pt = r2.p2;
                V = new RatPoint(A.p2.x - Pt.x, A.p2.y - Pt.y);
                Type = EdgePairType.OnA;
            }
            else if (r2.IsOn(A.p2))
            {
                Valid = true;
                Pt = A.p2;
                V = new RatPoint(Pt.x - r2.p2.x, Pt.y - r2.p2.y);
                Type = EdgePairType.OnB;
            }
            else
            {
                Valid = false;
            }
            // A zero V gives no direction to slide, so such pairs are dropped as well.
            if (Valid)
            {
                if (V.x == Rat64.Zero && V.y == Rat64.Zero) Valid = false;
            }
        }
    }

    public class NFPArc
    {
        /// <summary>
        /// Non-degenerate edges of each polygon in outline order, with B's kept in B's own
        /// coordinates and shifted by BV when used. RegisterEdges appends without clearing, so a
        /// second Calculate on the same instance adds new edges after the old ones.
        /// </summary>
        private List<RatLine> A = new List<RatLine>();
        private List<RatLine> B = new List<RatLine>();
        /// <summary>
        /// Spatial indexes queried with boxes to limit the lines that FindPairs and TrimTranslation
        /// examine; gridB is in B's frame, so its query boxes are first shifted by -BV.
        /// </summary>
        private GeometryGrid2d<RatLine> gridA;
        private GeometryGrid2d<RatLine> gridB;
        /// <summary>
        /// B's current offset from its input position; FindPairs, FindValid and TrimTranslation
        /// read it, and CalcNFP advances it after each step.
        /// </summary>
        private RatPoint BV = new RatPoint((Rat64)0, (Rat64)0);

        /// <summary>
        /// RegisterEdges must run first, because bp2 is bp moved by the same starting offset that
        /// it returns. The returned polygon is the path of B's reference point.
        /// </summary>
        public Poly2d Calculate(Poly2d plA, Poly2d plB, Point2d bp, bool inner = false, double gridcnt = 25)
        {
            BV = RegisterEdges(plA, plB, gridcnt);
            RatPoint bp2 = new RatPoint(bp);
            bp2.x += BV.x;
            bp2.y += BV.y;
            Poly2d nfp = CalcNFP(bp2);
            return nfp;
        }

        /// <summary>
        /// Each pass finds contacts, filters their directions, picks one, trims it so B does not
        /// cross A, then moves bp and BV by the result and records bp. BV has to change before the
        /// next pass because FindPairs classifies contacts at the current offset. The loop ends
        /// when a recorded point is within 1e-6 of the first; the escape key or an empty pair or
        /// valid list returns the open path without setting Closed.
        /// </summary>
        private Poly2d CalcNFP(RatPoint bp)
        {
            Poly2d nfp = new Poly2d();
            nfp.Add(new Point2d((double)bp.x, (double)bp.y));
            RatPoint LastV = new RatPoint((Rat64)0, (Rat64)1);
            do
            {
                if (CoreAPI.IsEscapeDown()) return nfp;
                // Find all pairs of edges meeting in a corner point
                List<EdgePair> pairs = FindPairs();
                if (pairs.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show("Could not find any pairs");
                    return nfp;
                }

                // Check pairs for valid direction
                List<EdgePair> valid = FindValid(pairs);
                if (valid.Count <= 0)
                {
                    System.Windows.Forms.MessageBox.Show("Could not find any valid");
                    return nfp;
                }

                // Select one direction
                EdgePair ev = SelectDirection(valid, LastV);

                // Find max translation in that direction
                RatPoint tv = TrimTranslation(ev.V);
                LastV.x = tv.x;
                LastV.y = tv.y;

                // Translate
                bp.x += tv.x;
                bp.y += tv.y;
                BV.x += tv.x;
                BV.y += tv.y;

                // Register current pont in the NFP
                nfp.Add(new Point2d((double)bp.x, (double)bp.y));
            } while (nfp.EdgeCount <= 0 || nfp.Start.Distance(nfp.End) >= 0.000001); // Until B is back where it started from.
            nfp.Closed = true;
            return nfp;
        }

        /// <summary>
        /// Adds B's edges as CAD lines at the current offset BV in colour col and returns the
        /// created nodes, leaving the computation state unchanged.
        /// </summary>
        private List<LinkListNode<Entity>> PlotB(int col)
        {
            List<LinkListNode<Entity>> e = new List<LinkListNode<Entity>>();
            foreach (RatLine l in B)
            {
                Line2d l2 = new Line2d((double)l.p1.x, (double)l.p1.y, (double)l.p2.x, (double)l.p2.y);
                l2.Translate((double)BV.x, (double)BV.y);
                e.Add(CAD.CadAPI.AddLine(l2,col));
            }
            return e;
        }

        /// <summary>
        /// Keeps the candidate whose V comes first counterclockwise from the positive x axis
        /// according to IsBefore. Example: V (1,0) and (0,1) are both in quadrant 0, and (1,0) is
        /// before (0,1), so the (1,0) pair is chosen.
        /// </summary>
        private EdgePair SelectDirection(List<EdgePair> valid, RatPoint lastv)
        {
            int maxi = 0;
            for(int i=1; i<valid.Count; i++)
            {
                if (valid[i].V.IsBefore(valid[maxi].V)) maxi = i;
            }
            return valid[maxi];
        }

        /// <summary>
        /// Returns v shortened to the first collision. Stage one casts start vertices of chosen B
        /// edges along v against A edges, and stage two casts start vertices of chosen A edges
        /// along the reversed, already shortened vector against B edges at offset BV. r and minpos
        /// carry across both stages, so a hit counts only if it is nearer than every earlier one,
        /// and hits at squared distance 0 are ignored so touching contacts do not stop the move.
        /// </summary>
        private RatPoint TrimTranslation(RatPoint v)
        {
            // Move bounding boxes

            Extents2d bba = new Extents2d(gridA.Extents);
            Extents2d bb1 = new Extents2d(gridB.Extents);
            bb1.Translate((double)BV.x, (double)BV.y);

            // neba is the part of A's box that B's box can reach during the move; nebb is the part
            // of B's box that A's box reaches when moving by -v, shifted back into B's frame for
            // gridB.
            Extents2d neba = OverlapBox(bba, bb1, new Vector2d((double)v.x, (double)v.y));

            Extents2d nebb = OverlapBox(bb1, bba, new Vector2d((double)(-v.x), (double)(-v.y)));
            nebb.Translate((double)(-BV.x), (double)(-BV.y));

            // Find all line segments that we may collide with
            List<RatLine> ela = gridA.Collect(neba);
            List<RatLine> elb = gridB.Collect(nebb);

            // Find around corners B-A
            List<RatLine> e1 = new List<RatLine>();
            List<RatLine> e2 = new List<RatLine>();
            // e2 holds B edges for which v points right of or along the edge; e1 holds Corner
            // edges whose start is cast, taken when v points right of or along the edge itself or
            // its Prev.
            foreach(RatLine l in elb)
            {
                bool right = l.Right(new RatPoint(l.p1.x + v.x, l.p1.y + v.y));
                if(l.Corner)
                {
                    if (right)
                        e1.Add(l);
                    else
                    {
                        if (l.Prev.Right(new RatPoint(l.Prev.p1.x + v.x, l.Prev.p1.y + v.y))) e1.Add(l);
                    }
                }
                if (right)
                    e2.Add(l);
            }
            // Find around corners A-B
            List<RatLine> e3 = new List<RatLine>();
            List<RatLine> e4 = new List<RatLine>();
            // Mirror selection for A using Left: e4 collects the A edges that B's vertices are
            // cast against, and e3 the Corner edges whose starts are cast backwards.
            foreach (RatLine l in ela)
            {
                bool left = l.Left(new RatPoint(l.p1.x + v.x, l.p1.y + v.y));
                if (l.Corner)
                {
                    if (left)
                        e3.Add(l);
                    else
                    {
                        if (l.Prev.Left(new RatPoint(l.Prev.p1.x + v.x, l.Prev.p1.y + v.y))) e3.Add(l);
                    }
                }
                if (left)
                    e4.Add(l);
            }

            // e2 edges are translated by BV once and their boxes cached in ebe at the same index,
            // so stage two's inner loop does not rebuild them for every ray.
            List<RatLine> ebb = new List<RatLine>();
            List<Extents2d> ebe = new List<Extents2d>();
            foreach (RatLine l in e2)
            {
                RatLine line = new RatLine(l.p1.x + BV.x, l.p1.y + BV.y, l.p2.x + BV.x, l.p2.y + BV.y);
                ebb.Add(line);
                ebe.Add(line.Extents);
            }
            RatPoint res = new RatPoint(v);
            RatPoint r = new RatPoint(v);
            // minpos starts as the squared length of v, so only hits strictly closer than the full
            // move shorten it. Example with BV zero: v (10,0) gives minpos 100; a B vertex at
            // (0,0) whose ray meets an A edge at x = 4 gives npos 16, so r and res become (4,0).
            Rat64 minpos = r.Length;
            foreach (RatLine l in e1)
            {
                RatLine rl = new RatLine(l.p1.x + BV.x, l.p1.y + BV.y, l.p1.x + BV.x + r.x, l.p1.y + BV.y + r.y);
                Extents2d re = rl.Extents;
                foreach (RatLine l2 in e4)
                {
                    if (re.Overlaps(l2.Extents))
                    {
                        RatPoint rp = rl.Intersect(l2);
                        if (rp != null)
                        {
                            Rat64 npos = (rl.p1.SquaredDistance(rp));
                            if (npos < minpos && npos > Rat64.Zero)
                            {
                                minpos = npos;
                                r.x = (rp.x - rl.p1.x);
                                r.y = (rp.y - rl.p1.y);
                                res.x = r.x;
                                res.y = r.y;
                                // The ray is rebuilt with the shorter r and its box recomputed, so
                                // later overlap tests cover only the remaining reach.
                                rl = new RatLine(rl.p1.x, rl.p1.y, rl.p1.x + r.x, rl.p1.y + r.y);
                                re = rl.Extents;
                            }
                        }
                    }
                }
            }
            // Relative to B, A's vertices move by -v, so stage two casts along the negated r and
            // stores res negated back into B's direction.
            r.x = -r.x;
            r.y = -r.y;
            foreach (RatLine l in e3)
            {
                RatLine rl = new RatLine(l.p1.x, l.p1.y, l.p1.x + r.x, l.p1.y + r.y);
                Extents2d re = rl.Extents;
                for (int j = 0; j < ebb.Count; j++)
                {
                    RatLine l2 = ebb[j];
                    if (re.Overlaps(ebe[j]))
                    {
                        RatPoint rp = rl.Intersect(l2);
                        if (rp != null)
                        {
                            Rat64 npos = (rl.p1.SquaredDistance(rp));
                            if (npos < minpos && npos > Rat64.Zero)
                            {
                                minpos = npos;
                                r.x = (rp.x - rl.p1.x);
                                r.y = (rp.y - rl.p1.y);
                                res.x = -r.x;
                                res.y = -r.y;
                                rl = new RatLine(rl.p1.x, rl.p1.y, rl.p1.x + r.x, rl.p1.y + r.y);
                                re = rl.Extents;
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Copies bbm, moves the copy by v, appends the unmoved bbm to it and returns GetOverlap
        /// with bbs; neither argument box is changed.
        /// </summary>
        private Extents2d OverlapBox(Extents2d bbs, Extents2d bbm, Vector2d v)
        {
            Extents2d bb = new Extents2d(bbm);
            bb.Translate(v);
            bb.Append(bbm);
            return bbs.GetOverlap(bb);
        }

        /// <summary>
        /// Keeps a pair only if every other valid pair accepts its V through IsPossible, testing
        /// each pair against all the others; an empty result makes CalcNFP stop.
        /// </summary>
        private List<EdgePair> FindValid(List<EdgePair> pairs)
        {
            List<EdgePair> valid = new List<EdgePair>();
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].Valid)
                {
                    bool isvalid = true;
                    RatPoint v = new RatPoint(pairs[i].V);
                    for (int j = 0; j < pairs.Count; j++)
                    {
                        if (i == j) continue;
                        if (!pairs[j].Valid) continue;
                        if (!pairs[j].IsPossible(v, BV))
                        {
                            isvalid = false;
                            break;
                        }
                    }
                    if (isvalid)
                        valid.Add(pairs[i]);
                }
            }
            return valid;
        }

        /// <summary>
        /// A's lines are gathered in the overlap of both boxes, and B's lines in the same box
        /// shifted by -BV. Each B line's box is moved by BV and offset by 0.1, so edges that only
        /// touch still pass the double overlap test before the exact Classify runs.
        /// </summary>
        private List<EdgePair> FindPairs()
        {
            // Find the intersection between the extents of bounding boxes
            Extents2d bba = new Extents2d(gridA.Extents);
            Extents2d bbb = new Extents2d(gridB.Extents);
            bbb.Translate((double)BV.x, (double)BV.y);
            Extents2d overlap = bba.GetOverlap(bbb);
            Extents2d ebb = new Extents2d(overlap);
            ebb.Translate((double)(-BV.x), (double)(-BV.y));

            // Find all line segments that overlap
            List<RatLine> ela = gridA.Collect(overlap);
            List<RatLine> elb = gridB.Collect(ebb);

            List<Extents2d> eeb = new List<Extents2d>();
            foreach (RatLine l in elb)
            {
                Extents2d bb = new Extents2d(l.Extents);
                bb.Translate((double)BV.x, (double)BV.y);
                bb.Offset(0.1);
                eeb.Add(bb);
            }


            List<EdgePair> pairs = new List<EdgePair>();
            // Find all edge pairs that are potentially
            foreach (RatLine la in ela)
            {
                for (int j = 0; j < elb.Count; j++)
                {
                    if (la.Extents.Overlaps(eeb[j]))
                    {
                        RatLine lb = elb[j];
                        EdgePair pair = new EdgePair(la, lb, BV);
                        // Only pairs that produced a nonzero slide vector are kept.
                        if (pair.Valid && pair.Type != EdgePairType.None)
                        {
                            pairs.Add(pair);
                        }
                    }
                }
            }
            return pairs;
        }

        /// <summary>
        /// Each Arc2d becomes the line from its Start to its End; zero-length lines are skipped,
        /// but their extents still enter the grid box. Vmin is A's lowest, then leftmost start
        /// point, and Vmax is B's highest, then rightmost one. The returned offset Vmin - Vmax puts
        /// B's top vertex on A's bottom vertex, so B starts touching A from below; Vmin (5,0) and
        /// Vmax (2,3) give (3,-3). If either polygon has no lines the offset stays (0,0).
        /// </summary>
        private RatPoint RegisterEdges(Poly2d plA, Poly2d plB, double step)
        {
            Extents2d bbA = new Extents2d();
            RatPoint Vmin = null;
            foreach (Arc2d arc in plA)
            {
                RatLine l = new RatLine(arc.Start, arc.End);
                if (l.SquaredLength > Rat64.Zero)
                {
                    A.Add(l);
                    if (Vmin == null || l.p1.CompareTo(Vmin) < 0) Vmin = l.p1;
                }
                bbA.Append(arc.Extents);
            }
            bbA.Offset(0.001);
            // step is truncated to int, so 25.7 gives 25 for both grid arguments.
            int cellsizex = (int)(step);
            int cellsizey = (int)(step);
            gridA = new GeometryGrid2d<RatLine>(bbA, cellsizex, cellsizey);
            // Prev and Corner are set for every line here, before any TrimTranslation call reads
            // them.
            for (int i = 0; i < A.Count; i++)
            {
                RatLine prev = A[Calc.Mod(i - 1, A.Count)];
                A[i].RegisterPrev(prev);
                gridA.Add(A[i]);
            }

            RatPoint Vmax = null;
            Extents2d bbB = new Extents2d();
            foreach (Arc2d arc in plB)
            {
                RatLine l = new RatLine(arc.Start, arc.End);
                if (l.SquaredLength > Rat64.Zero)
                {
                    B.Add(l);
                    if (Vmax == null || l.p1.y > Vmax.y || (l.p1.y == Vmax.y && l.p1.x > Vmax.x)) Vmax = l.p1;
                }
                bbB.Append(arc.Extents);
            }
            bbB.Offset(0.001);
            gridB = new GeometryGrid2d<RatLine>(bbB, cellsizex, cellsizey);
            for (int i = 0; i < B.Count; i++)
            {
                RatLine prev = B[Calc.Mod(i - 1, B.Count)];
                B[i].RegisterPrev(prev);
                gridB.Add(B[i]);
            }

            RatPoint res = new RatPoint((Rat64)0, (Rat64)0);
            if (Vmin != null && Vmax != null)
            {
                res.x = Vmin.x - Vmax.x;
                res.y = Vmin.y - Vmax.y;
            }
            return res;
        }
    }
}
