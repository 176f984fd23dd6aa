/*
 * Computes no-fit polygons between two regions, working mainly in Clipper integer coordinates.
 * Calculate cleans both regions, drops holes smaller than the other region's smallest outline,
 * rotates the first region by PI and turns both by one shared angle from MinimizeYMonotoneAngle.
 * It then decomposes each region into y-monotone pieces and splits every piece into a left and a
 * right chain. For each pair of pieces, CalcNFPInt translates edges of one chain by vertices of
 * the other, and SkylineIntTmp turns those segments into one polygon. The per-pair polygons are
 * united and rotated back. CalculateIFP reuses Calculate by putting the stationary region inside
 * an enlarged rectangular frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Clipper;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

using System.Threading.Tasks;

namespace DALVEREX.Nest {
    public class NFP
    {
        static int TOTCNT;
        /// <summary>
        /// Both inputs are changed in place, because Setup runs Clean on them. The result is
        /// rotated back by -ang, but the PI rotation of r1 is kept, which is what turns the sums
        /// built in CalcNFPInt into differences.
        /// </summary>
        public static Region2d Calculate(Region2d r1, Region2d r2) {
            Region2d r3, r4;
            double ang;
            Setup(r1, r2, out r3, out r4, out ang);
            Decompose2d dec = new Decompose2d();
            Region2d dec1 = dec.YMonotonePieces(r3);
            Region2d dec2 = dec.YMonotonePieces(r4);

            List<List<IntPoint>> nfp3s = new List<List<IntPoint>>();
            // Slots are filled beforehand so the parallel loop can assign by index. Pair (i, j)
            // lands at i * dec2.Count + j; for example, with 3 pieces in dec2, pair (1, 2) goes to
            // slot 5.
            for (int i = 0; i < dec1.Count * dec2.Count; i++) {
                nfp3s.Add(null);
            }

            

            List<Pair<List<IntPoint>, List<IntPoint>>> dec1lr = new List<Pair<List<IntPoint>, List<IntPoint>>>();
            List<Pair<List<IntPoint>, List<IntPoint>>> dec2lr = new List<Pair<List<IntPoint>, List<IntPoint>>>();
            foreach (Poly2d p in dec1) {
                List<IntPoint> p1 = new List<IntPoint>();
                List<IntPoint> p2 = new List<IntPoint>();
                // Only the first integer path of each converted piece is split. The split starts
                // from the piece's lowest point.
                SplitYMonotoneInt(ClipperBoolean.Convert(p)[0], p1, p2);
                dec1lr.Add(new Pair<List<IntPoint>, List<IntPoint>>(p1, p2));
                   
            }

            foreach (Poly2d p in dec2) {
                List<IntPoint> p1 = new List<IntPoint>();
                List<IntPoint> p2 = new List<IntPoint>();
                SplitYMonotoneInt(ClipperBoolean.Convert(p)[0], p1, p2);
                dec2lr.Add(new Pair<List<IntPoint>, List<IntPoint>>(p1, p2));

            }

            // Each iteration i writes only its own block of dec2.Count slots, and the chain lists
            // are only read, so the iterations share no written state.
            Parallel.For(0, dec1lr.Count, i => {
                for (int j = 0; j < dec2lr.Count; j++) {
                    nfp3s[i * dec2.Count + j] = NFP3Int(dec1lr[i], dec2lr[j]);
                }
            });

            // The pair polygons may overlap, so their union gives the outline for the whole
            // regions.
            Region2d cnfp = ClipperBoolean.ToRegion(ClipperBoolean.Clean(ClipperBoolean.Union2(nfp3s)));

            cnfp.Rotate(-ang);
            return cnfp;
        }

        /// <summary>
        /// The caller's stationary region is modified: its polygons are reversed, and a frame is
        /// inserted at index 0 as an outline, which makes the original shapes holes inside it. The
        /// frame is the region's extents grown by 10.
        /// </summary>
        public static Region2d CalculateIFP(Region2d moving, Region2d stationary) {
            stationary.ReversePolys();
            Extents2d ext = stationary.Extents;
            ext.Offset(10);
            stationary.Polys.Insert(0,ext.ToPoly());
            Region2d nfpR = NFP.Calculate(moving, stationary);
            // Starting maxI at -1 makes the first polygon the initial candidate. The largest-area
            // polygon, taken as the one produced by the frame, is removed. An empty result is
            // returned unchanged.
            int maxI = -1; double maxA = 0;
            for (int i = 0; i < nfpR.Count; i++) {
                Poly2d pl = nfpR[i];
                if (maxI < 0 || pl.Area > maxA) {
                    maxI = i;
                    maxA = pl.Area;
                }
            }

            if (maxI >= 0) {
                nfpR.Polys.RemoveAt(maxI);
            }

            return nfpR;
        }

        /// <summary>
        /// Cleans both regions and drops some holes (the normalized regions' CW polygons). It rotates r1 by PI, which maps
        /// every point to its negation as the Minkowski difference needs. It then picks one
        /// rotation for both regions.
        /// </summary>
        static void Setup(Region2d r1, Region2d r2, out Region2d rr1, out Region2d rr2, out double ang) {

            Clean(r1, 0.0001);
            Clean(r2, 0.0001);



            // If a region has no outline (CCW once normalized), its minimum stays double.MaxValue.
            // The other region then keeps only its outlines.
            double min1 = double.MaxValue;
            double min2 = double.MaxValue;
            foreach (Poly2d pl in r1) {
                if (pl.Direction == Direction.CCW) {
                    double a = pl.Area;
                    if (a < min1) min1 = a;
                }

            }

            foreach (Poly2d pl in r2) {
                if (pl.Direction == Direction.CCW) {
                    double a = pl.Area;
                    if (a < min2) min2 = a;
                }
            }


            rr1 = new Region2d();
            rr2 = new Region2d();

            // Outlines are always kept. Holes are kept only when their area is at least that of the
            // other region's smallest outline.
            foreach (Poly2d pl in r1) {
                if (pl.Direction == Direction.CCW || pl.Area >= min2) {
                    rr1.Add(new Poly2d(pl));
                }
            }
            foreach (Poly2d pl in r2) {
                if (pl.Direction == Direction.CCW || pl.Area >= min1) {
                    rr2.Add(new Poly2d(pl));
                }

            }

            List<Poly2d> polys = new List<Poly2d>();

            // Only rr1 is mirrored through the origin. Both regions then go into one list so the
            // chosen angle suits both.
            rr1.Rotate(Math.PI);

            foreach (Poly2d pl in rr1) {
                polys.Add(pl);
            }

            foreach (Poly2d pl in rr2) {
                polys.Add(pl);
            }

            ang = MinimizeYMonotoneAngle(polys);

            // Both regions get the same rotation, so their relative position is preserved, and
            // Calculate can undo it with a single Rotate(-ang).
            rr1.Rotate(ang);
            rr2.Rotate(ang);
        }

        /// <summary>
        /// A point is kept only if it lies more than acc from the line joining the last kept point
        /// to the next original point. Because the line starts at the last kept point, a run of
        /// nearly collinear points collapses. For example, (0,0), (5,0.00005), (10,0) with acc
        /// 0.0001 drops (5,0.00005). Each polygon in r is replaced by a new closed one.
        /// </summary>
        static void Clean(Region2d r, double acc) {
            for (int i = 0; i < r.Count; i++) {
                Poly2d pl = r[i];
                int n = pl.NodeCount;
                Poly2d pl2 = new Poly2d();
                pl2.Add(pl[0]);
                for (int j = 1; j < n; j++) {
                    Point2d pt = pl[j];
                    if (new Line2d(pl2.End, pl[j + 1]).Distance(pt) > acc) {
                        pl2.Add(pt);
                    }
                }
                pl2.Closed = true;
                r.Polys[i] = pl2;
            }
        }

        /// <summary>
        /// Returns a copy of the smallest point under Point2d.CompareTo. It reads r[0], so the
        /// region needs at least one polygon.
        /// </summary>
        static Point2d BottomLeft(Region2d r) {
            Point2d res = r[0].Start;
            foreach (Poly2d pl in r) {
                foreach (Point2d pt in pl.Points) {
                    if (pt.CompareTo(res) < 0) {
                        res = pt;
                    }
                }
            }
            return new Point2d(res);
        }

        /// <summary>
        /// Same scan as BottomLeft, keeping the largest point under CompareTo.
        /// </summary>
        static Point2d TopRight(Region2d r) {
            Point2d res = r[0].Start;
            foreach (Poly2d pl in r) {
                foreach (Point2d pt in pl.Points) {
                    if (res.CompareTo(pt) < 0) {
                        res = pt;
                    }
                }
            }
            return new Point2d(res);
        }

        /// <summary>
        /// Each vertex that is not a left turn contributes an angle interval [a, b] and its
        /// opposite [a+PI, b+PI], stored as +1 and -1 events. After sorting, a running sum counts
        /// how many intervals overlap. The first angle where that count reaches its maximum, plus
        /// 0.001, is returned. With no such vertices there are no events and the result is 0.
        /// </summary>
        static double MinimizeYMonotoneAngle(List<Poly2d> pls) {

            List<Pair<double, int>> pairs = new List<Pair<double, int>>();



            foreach (Poly2d pl in pls) {
                for (int i = 0; i < pl.NodeCount; i++) {
                    Point2d p = pl[i - 1];
                    Point2d c = pl[i];
                    Point2d n = pl[i + 1];
                    // Vertices within 1e-6 of a left turn are treated as left turns and add
                    // nothing.
                    if (c.Side(p, n, 0.000001) != Side.Left) {
                        double a = Calc.NormalizeAngle(-c.Angle(n));
                        double b = Calc.NormalizeAngle(Math.PI - p.Angle(c));



                        double c1 = Calc.NormalizeAngle(a + Math.PI);
                        double c2 = Calc.NormalizeAngle(b + Math.PI);

                        // An interval that wraps past 2*PI is split into [0, b] and [a, 2*PI]. For
                        // example, a = 5.5 and b = 0.5 give events (0,+1), (0.5,-1), (5.5,+1) and
                        // (2*PI,-1).
                        if (b < a) {
                            pairs.Add(new Pair<double, int>(0, 1));
                            pairs.Add(new Pair<double, int>(b, -1)); //add edge which contains from alpha downwards
                            b = Math.PI * 2;
                        }


                        if (c2 < c1) {
                            pairs.Add(new Pair<double, int>(0, 1));
                            pairs.Add(new Pair<double, int>(c2, -1));//add edge which contains from beta downwards
                            c2 = Math.PI * 2;
                        }

                        pairs.Add(new Pair<double, int>(a, 1));
                        pairs.Add(new Pair<double, int>(b, -1));
                        pairs.Add(new Pair<double, int>(c1, 1));

                        pairs.Add(new Pair<double, int>(c2, -1));
                    }
                }


            }

            pairs.Sort(delegate (Pair<double, int> a, Pair<double, int> b) {
                return a.First.CompareTo(b.First);
            });

            // max starts at 0, so only positive counts are recorded. The 0.001 moves the result
            // just past the event angle, into the deepest overlap.
            int max = 0;
            double maxa = 0;
            int j1 = 0;
            foreach (Pair<double, int> v in pairs) {
                j1 += v.Second;
                if (j1 > max) {
                    maxa = v.First + 0.001;
                    max = j1;
                }

            }


            return maxa;

        }


        /// <summary>
        /// Takes the (left, right) chains of two pieces, in the order SplitYMonotoneInt fills them.
        /// Left chains are combined with left and right with right, in both argument orders. The
        /// left segments feed a SkylineIntTmp built with -PI/2 and the right ones one built with
        /// PI/2; the two computed point lists are then joined into one polygon.
        /// </summary>
        static List<IntPoint> NFP3Int(Pair<List<IntPoint>, List<IntPoint>> p1lr, Pair<List<IntPoint>, List<IntPoint>> p2lr) {
            List<Pair<IntPoint, IntPoint>> lines = new List<Pair<IntPoint, IntPoint>>();
            List<Pair<IntPoint, IntPoint>> lines2 = new List<Pair<IntPoint, IntPoint>>();

            CalcNFPInt(p1lr.First, p2lr.First, lines);
            CalcNFPInt(p1lr.Second, p2lr.Second, lines2);
            CalcNFPInt(p2lr.First, p1lr.First, lines);
            CalcNFPInt(p2lr.Second, p1lr.Second, lines2);

            SkylineIntTmp sk = new SkylineIntTmp(-Math.PI / 2);
            foreach (Pair<IntPoint, IntPoint> l in lines) {
                sk.Add(l.First, l.Second); 
            }
            List<IntPoint> pl = sk.Compute();

            sk = new SkylineIntTmp( Math.PI / 2);
            foreach (Pair<IntPoint, IntPoint> l in lines2) {
                sk.Add(l.First, l.Second);
            }
            List<IntPoint> pl2 = sk.Compute();


            // The two lists are concatenated, reversed and passed through ClipperBoolean.Clean
            // before returning.
            pl.AddRange(pl2);
            pl.Reverse();
            return ClipperBoolean.Clean(pl);
        }

        /// <summary>
        /// A Poly2d counterpart of NFP3Int that uses CalcNFP and Skyline. It closes the joined
        /// point list but does no Clipper cleaning.
        /// </summary>
        static Poly2d NFP3(Pair<Poly2d, Poly2d> p1lr, Pair<Poly2d, Poly2d> p2lr) {


            List<Line2d> lines = new List<Line2d>();
            List<Line2d> lines2 = new List<Line2d>();

            CalcNFP(p1lr.First, p2lr.First, lines);
            CalcNFP(p1lr.Second, p2lr.Second, lines2);
            CalcNFP(p2lr.First, p1lr.First, lines);
            CalcNFP(p2lr.Second, p1lr.Second, lines2);

            Skyline sk = new Skyline(-Math.PI / 2);
            foreach (Line2d l in lines) {
                sk.Add(l);
            }
            Poly2d pl = sk.Compute();

            sk = new Skyline( Math.PI / 2);
            foreach (Line2d l in lines2) {
                sk.Add(l);
            }
            Poly2d pl2 = sk.Compute();

            pl.Points.AddRange(pl2.Points);
            pl.Closed = true;
            pl.Reverse();
            return pl;


        }

        /// <summary>
        /// Like the pair overload, but it first splits both polygons with SplitYMonotone.
        /// </summary>
        static Poly2d NFP3(Poly2d p1, Poly2d p2) {

            List<Line2d> lines = new List<Line2d>();
            List<Line2d> lines2 = new List<Line2d>();

            Poly2d p11, p12;
            SplitYMonotone(p1, out p11, out p12);

            Poly2d p21, p22;
            SplitYMonotone(p2, out p21, out p22);
            
           CalcNFP(p11, p21, lines);
           CalcNFP(p12, p22, lines2);
           CalcNFP(p21, p11, lines);
           CalcNFP(p22, p12, lines2);

            Skyline sk = new Skyline(-Math.PI / 2);
            foreach (Line2d l in lines) {
                sk.Add(l);
            }
            Poly2d pl = sk.Compute();

            sk = new Skyline( Math.PI / 2);
            foreach (Line2d l in lines2) {
                sk.Add(l);
            }
            Poly2d pl2 = sk.Compute();

            pl.Points.AddRange(pl2.Points);
            pl.Closed = true;
            pl.Reverse();
            return pl;
        }


        /// <summary>
        /// From the lowest point under CompareTo, the forward walk collects points while y does not
        /// drop; for a counter-clockwise polygon this climbs its right side. The point reached last
        /// is the top. The left chain runs from that top point around to the lowest point, so both
        /// chains share their end points.
        /// </summary>
        static void SplitYMonotone(Poly2d pl, out Poly2d plleft, out Poly2d plright) {


            int start = 0;
            Point2d p0 = pl[0];
            int n = pl.NodeCount;
            for (int i = 1; i < pl.NodeCount; i++) {
                if (pl[i].CompareTo(p0) < 0) {
                    start = i;
                    p0 = pl[i];
                }
            }
            int startSave = start;
            plright = new Poly2d();
            plleft = new Poly2d();

            Point2d lastPt = p0;
            plright.Add(lastPt);

            start = (start + 1) % n;
            for (int i = 0; i < pl.NodeCount; i++) {
                Point2d pt = pl.Points[start];
                // The comparison is strict, so a point at equal height stays in the rising chain.
                if (pt.y < lastPt.y) break;
                plright.Add(pt);
                start = (start + 1) % n;
                lastPt = pt;
            }
            plleft.Add(lastPt);
            while (start != startSave) {
                plleft.Add(pl[start]);
                start = (start + 1) % n;
            }
            plleft.Add(p0);

        }

        /// <summary>
        /// Orders points by Y, then by X, so the lowest point with the smallest X comes first.
        /// </summary>
        static int CompareIntPoints(IntPoint p1, IntPoint p2) {
            if (p1.Y == p2.Y)
                return p1.X.CompareTo(p2.X);
            return p1.Y.CompareTo(p2.Y);
        }

        /// <summary>
        /// Integer version of SplitYMonotone that also skips consecutive duplicate points. For the
        /// square (0,0), (10,0), (10,10), (0,10), the right chain is all four points and the left
        /// chain is (0,10), (0,0).
        /// </summary>
        static void SplitYMonotoneInt(List<IntPoint> pl, List<IntPoint> plleft, List<IntPoint> plright) {
            

            int start = 0;
            IntPoint p0 = pl[0];
            int n = pl.Count;
            for (int i = 1; i < n; i++) {
                if (CompareIntPoints(pl[i],p0) < 0) {
                    start = i;
                    p0 = pl[i];
                }
            }
            int startSave = start;
           
            IntPoint lastPt = p0;
            plright.Add(lastPt);

            start = (start + 1) % n;
            for (int i = 0; i < n; i++) {
                IntPoint pt = pl[start];
                if (pt.Y < lastPt.Y) break;
                // A repeat of the previous point would give a zero-length edge, so it is not
                // added.
                if (pt.X != plright[plright.Count-1].X || pt.Y != plright[plright.Count-1].Y) {
                    plright.Add(pt);
                }
                start = (start + 1) % n;
                lastPt = pt;
            }
            plleft.Add(lastPt);
            while (start != startSave) {
                if (pl[start].X != plleft[plleft.Count - 1].X || pl[start].Y != plleft[plleft.Count - 1].Y) {
                    plleft.Add(pl[start]);
                }
                start = (start + 1) % n;
            }
            if (p0.X != plleft[plleft.Count - 1].X || p0.Y != plleft[plleft.Count - 1].Y) {
                plleft.Add(p0);
            }
        }

        /// <summary>
        /// Poly2d version of CalcNFPInt. Neighbours come from the Poly2d indexer, the second
        /// polygon's segments are enumerated as Arc2d, and the normal test uses the clockwise
        /// direction.
        /// </summary>
        static void CalcNFP(Poly2d p1, Poly2d p2, List<Line2d> lines) {
            int np1 = p1.NodeCount - 1;
            for (int i = 0; i < p1.NodeCount; i++) {
                Point2d prev1 = p1[i - 1];
                Point2d pt1 = p1[i];
                Point2d next1 = p1[i + 1];
                Line2d tmpl = new Line2d(prev1, next1);
                if (i > 0 && i < np1 && tmpl.Side(pt1, 0) != Side.Left) 
                    continue;
                
                double ang10 = prev1.Angle(pt1) + Math.PI/2;
                double ang11 = pt1.Angle(next1) + Math.PI/2;
                foreach (Arc2d art in p2) {
                    Point2d pt21 = art.Start;
                    Point2d pt22 = art.End;
                    double ang2 = pt21.Angle(pt22) + Math.PI / 2;
                    if (i> 0 && i < np1 &&   ! Calc.IsAngleBetween(ang2, ang10, ang11, Direction.CW) )
                        continue;
                    Vector2d v = new Vector2d(pt1);
                    Vector2d v1 = new Vector2d(pt21);
                    Vector2d v2 = v + v1;
                    Vector2d v22 = pt22 - pt21;
                    lines.Add(new Line2d(v2.ToPoint(), (v2 + v22).ToPoint()));
                }
            }
        }

        /// <summary>
        /// Each selected vertex of p1 is paired with each edge of p2; the edge is translated by the
        /// vertex and added to lines. p2 is read as an open chain, from edge (p2[0], p2[1]) to the
        /// last one. The two end vertices of p1 are always used, with every edge.
        /// </summary>
        static void CalcNFPInt(List<IntPoint> p1, List<IntPoint> p2, List<Pair<IntPoint, IntPoint>> lines) {
            int np1 = p1.Count - 1;
            for (int i = 0; i < p1.Count; i++) {
                IntPoint prev1 = p1[Calc.Mod(i-1, p1.Count)];
                IntPoint pt1 = p1[i];
                IntPoint next1 = p1[(i + 1) % p1.Count];
                // Under SideOf's sign convention, Left marks a convex turn for counter-clockwise
                // order. For example, prev (0,0), pt (10,0), next (10,10) is Left, so that vertex
                // is kept.
                if (i > 0 && i < np1 && SideOf(prev1, next1, pt1) != Side.Left)
                    continue;

                double ang10 = Angle(prev1, pt1) + Math.PI / 2;
                double ang11 = Angle(pt1, next1) + Math.PI / 2;
                for (int j = 1; j < p2.Count; j++) {
                    IntPoint pt21 = p2[j-1];
                    IntPoint pt22 = p2[j];
                    double ang2 = Angle(pt21, pt22) + Math.PI / 2;
                    // An edge is used only when its normal falls between the normals of the
                    // vertex's two adjacent edges (counter-clockwise, as the outlines run), which
                    // is where that vertex can touch that edge.
                    if (i > 0 && i < np1 && !Calc.IsAngleBetween(ang2, ang10, ang11, Direction.CCW))
                        continue;
                    // The start is vertex plus edge start, and the end adds the edge vector. For
                    // example, vertex (1,2) with edge (0,0) to (3,0) gives the segment (1,2) to
                    // (4,2).
                    IntPoint v = new IntPoint(pt1.X + pt21.X, pt1.Y + pt21.Y); 
                    IntPoint v2 = new IntPoint( v.X + pt22.X - pt21.X, v.Y + pt22.Y - pt21.Y); 
                    lines.Add(new Pair<IntPoint, IntPoint>(v, v2));
                }
            }
        }


        static Side SideOf( Pair<IntPoint, IntPoint> l, IntPoint pt) {
            return SideOf(l.First, l.Second, pt);
        }

        /// <summary>
        /// The cross terms are computed in double, so large coordinates do not overflow long. For
        /// example, p0 (0,0), p1 (1,0), pt (0,1) gives d = 1 and d2 = 0, so the result is Right.
        /// Exactly equal products give Collinear.
        /// </summary>
        static Side SideOf(IntPoint p0, IntPoint p1, IntPoint pt) {
            double d = (p0.X - p1.X) * (double)(p0.Y - pt.Y);
            double d2 = (p0.Y - p1.Y) * (double)(p0.X - pt.X);

            if (d == d2) return Side.Collinear;
            else if (d > d2) return Side.Right;
            return Side.Left;

        }

        /// <summary>
        /// The result is in [0, 2*PI); for example, (0,0) to (0,-1) gives 3*PI/2.
        /// </summary>
        static double Angle(IntPoint p1, IntPoint p2) {
            double ang = Math.Atan2((double)(p2.Y - p1.Y), (double)(p2.X - p1.X));
            if (ang < 0) ang += Math.PI * 2;
            return ang;
        }

        /// <summary>
        /// The arithmetic is done on long values built from the coordinates. A zero-length line
        /// returns 0, as noted below.
        /// </summary>
        static double DistanceFromLine(IntPoint from, IntPoint p1, IntPoint p2) {
            long xdif = p1.X - p2.X;
            long ydif = p1.Y - p2.Y;

            long hyp = xdif * xdif + ydif * ydif;

            if (hyp == 0)
                return 0; //0 = p1 = p2 (ie the line is a point)

            return Math.Abs(
              ((p1.Y - from.Y) * (p2.X - p1.X) - (p1.X - from.X) * (p2.Y - p1.Y))
              / hyp * Math.Sqrt(hyp));
        }

        static double DistanceFromLineSqrd(IntPoint pt, IntPoint ln1, IntPoint ln2) {
            //The equation of a line is general is: ax + by + c = 0
            //a = -(slope) or more accurately: a = (ln1.Y - ln2.Y)/(ln1.X - ln2.X)
            //and b = 1
            //which means the first equation can be rewritten ...
            double a = ln1.Y - ln2.Y;
            double b = ln2.X - ln1.X;
            double c = a * ln1.X + b * ln1.Y;

            //Now from http://mathworld.wolfram.com/Point-LineDistance2-Dimensional.html
            //Distance = (a * pt.X + b * pt.Y + c) / Sqrt(a * a + b * b);
            //There's no need to normalize as we're only interested
            //in relative distances.
            c = a * pt.X + b * pt.Y - c;
            // This is the squared perpendicular distance to the infinite line. For the line (0,0)
            // to (10,0) and the point (3,4): a = 0, b = 10, c = 40, so the result is 1600 / 100 =
            // 16. Equal line points give 0/0, which is NaN in double.
            return (c * c) / (a * a + b * b);
        }

        /// <summary>
        /// Projects pt onto the infinite line through p1 and p2, without clamping uu to the
        /// segment, and returns the squared distance to that foot point. For p1 (0,0), p2 (10,0)
        /// and pt (3,4): uu = 0.3, the foot is (3,0) and the result is 16. Equal p1 and p2 make ll
        /// zero, which gives NaN.
        /// </summary>
        static double DistFromLinesqr(IntPoint pt, IntPoint p1, IntPoint p2) {
            long dx = pt.X - p1.X; long dy = pt.Y - p1.Y;
            long dx2 = p2.X - p1.X; long dy2 = p2.Y - p1.Y;

            long pd = dx * dx2 + dy * dy2;
            double ll = dx2 * dx2 + dy2 * dy2;

            double uu = pd / ll;

            double bx = p1.X + uu * dx2;
            double by = p1.Y + uu * dy2;

            double xdif = bx - pt.X;
            double ydif = by - pt.Y;
            return xdif * xdif + ydif * ydif;
        }
    }
}
