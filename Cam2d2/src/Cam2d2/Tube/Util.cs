/*
 * Geometric helpers for tubes built from quads. They intersect two tubes quad by quad into
 * FeatureGeometry segments, either directly or through the triangle-based path of QuadQuad2 and
 * TriangleTriangle. They also intersect or project a line onto a tube, chain unordered segments
 * into connected runs, subdivide straight polygon edges, and dump segment lists to text files. The
 * unordered output of the tube intersection is meant for Join3d, which chains segments by matching
 * endpoints within a tolerance; GeometriesToPoints and IsClosed then read such a chained list. All
 * methods are static and share no state, though Join3d reverses the segments it attaches, so it
 * changes its input objects.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Tube
{
	/// <summary>
	/// Summary description for Util.
	/// </summary>
	public static class Util
	{
        /// <summary>
        /// Computes the intersection segments of two convex hull tubes - unordered !
        /// </summary>
        /// <param name="body">First tube to intersect</param>
        /// <param name="oftube">Second tube to intersect</param>
        /// <param name="minlength">Shortest segment to keep</param>
        public static List<FeatureGeometry> IntersectTubes(Tube3d body, Tube3d oftube, double minlength)
        {
            // Every body quad is tested against every quad of the other tube, so the cost is the
            // product of their quad counts, and the result follows loop order rather than the path
            // along the intersection curve.
            List<FeatureGeometry> res = new List<FeatureGeometry>();
            // loop through all the quads in the body
            foreach (Quad3d q1 in body.BodyQuads)
            {
                // and intersect them with the quads in the other tube
                foreach (Quad3d q2 in oftube.BodyQuads)
                {
                    
                    Line3d intersection;
                    if (Intersect3d.QuadQuad(q1, q2, out intersection))
                    {
                        // The segment records the body quad q1 as its source; its order stays -1
                        // unless q2 carries an int tag.
                        FeatureGeometry gm = new FeatureGeometry(intersection.Start, intersection.End, q1, -1);
                        if (q2.Tag is int)
                            gm.Order = (int)q2.Tag;

                        // Length is checked after the segment is built, e.g. a 0.0005 long piece
                        // is dropped when minlength is 0.001.
                        if (gm.Length >= minlength)
                            res.Add(gm);
                    }
                }
            }
            return res;
        }
        #region TEST
        public static List<FeatureGeometry> IntersectTubesTEST(Tube3d body, Tube3d oftube, double minlength)
        {
            List<FeatureGeometry> res = new List<FeatureGeometry>();
            // loop through all the quads in the body
            foreach (Quad3d q1 in body.BodyQuads)
            {
                // and intersect them with the quads in the other tube
                foreach (Quad3d q2 in oftube.BodyQuads)
                {
                    // A fresh list per quad pair, since QuadQuad2 can add up to four segments for
                    // one pair.
                    List<Line3d> ints = new List<Line3d>();
                    if (QuadQuad2(q1, q2, ints))
                    {
                        foreach (Line3d intersection in ints)
                        {
                            // Unlike IntersectTubes, the length filter runs before the
                            // FeatureGeometry is constructed.
                            if (intersection.Length >= minlength)
                            {
                                FeatureGeometry gm = new FeatureGeometry(intersection.Start, intersection.End, q1, -1);
                                if (q2.Tag is int)
                                    gm.Order = (int)q2.Tag;

                                    res.Add(gm);
                            }
                        }
                    }
                }
            }
            return res;
        }

        public static bool QuadQuad2(Quad3d q1, Quad3d q2, List<Line3d> ints)
        {
            // Each quad is split along its diagonal from corner 0 to corner 2 into two triangles,
            // and all four triangle pairs are tested.
            Triangle3d tri1 = new Triangle3d(q1[0], q1[2], q1[3]);
            Triangle3d tri2 = new Triangle3d(q1[0], q1[1], q1[2]);

            Triangle3d tri3 = new Triangle3d(q2[0], q2[2], q2[3]);
            Triangle3d tri4 = new Triangle3d(q2[0], q2[1], q2[2]);

            Line3d tempint;

            // Counting first makes the result reflect only segments added by this call, even if
            // the caller's list already holds entries.
            int tpcnt = ints.Count;
            if (TriangleTriangle(tri1, tri3, out tempint))
                ints.Add(tempint);

            if (TriangleTriangle(tri2, tri3, out tempint))
                ints.Add(tempint);

            if (TriangleTriangle(tri1, tri4, out tempint))
                ints.Add(tempint);

            if (TriangleTriangle(tri2, tri4, out tempint))
                ints.Add(tempint);

            return ints.Count > tpcnt;
        }

        /// <summary>
        /// Collects every point where an edge of either triangle crosses the other triangle, then
        /// spans the two furthest points; fewer than two hits or a zero-length span gives false.
        /// </summary>
        public static bool TriangleTriangleOld(Triangle3d tri1, Triangle3d tri2, out Line3d intlin)
        {
            intlin = new Line3d();

            List<Point3d> pts = new List<Point3d>();

            Point3d pt;
            if (TriangleLine(tri1, new Line3d(tri2.p1, tri2.p2), out pt)) pts.Add(pt);
            if (TriangleLine(tri1, new Line3d(tri2.p2, tri2.p3), out pt)) pts.Add(pt);
            if (TriangleLine(tri1, new Line3d(tri2.p3, tri2.p1), out pt)) pts.Add(pt);

            if (TriangleLine(tri2, new Line3d(tri1.p1, tri1.p2), out pt)) pts.Add(pt);
            if (TriangleLine(tri2, new Line3d(tri1.p2, tri1.p3), out pt)) pts.Add(pt);
            if (TriangleLine(tri2, new Line3d(tri1.p3, tri1.p1), out pt)) pts.Add(pt);

            if (pts.Count < 2) return false;

            intlin = Intersect3d.FurthestPoints(pts);

            if (intlin.Length > 0.0)
                return true;
            return false;
        }

        /// <summary>
        /// Intersect tris from the book - by Moller
        /// </summary>
        public static bool TriangleTriangle(Triangle3d tri1, Triangle3d tri2, out Line3d intlin)
        {
            // intlin stays null on every false return, so callers must check the result before
            // using it.
            intlin = null;

            // intersect triangle(V0,V1,V2) with the plane of the other one
            Line3d inter1;
            // Each triangle is cut by the other's plane; if either cut fails, the triangles cannot
            // share a segment.
            if (!Intersect3d.PlaneTriangle(tri1, tri2.Plane, out inter1)) return false;

            // intersect triangle(U0,U1,U2) with the plane of the other one
            Line3d inter2;
            if (!Intersect3d.PlaneTriangle(tri2, tri1.Plane, out inter2)) return false;

            List<Point3d> pts = new List<Point3d>();

            // Both cuts lie on the line where the two planes meet; an endpoint of one cut is kept
            // when its Param on the other cut lies in 0..1 inclusive, so the kept points bound the
            // overlap of the two cuts.
            if (IsBetween0and1(inter1.Param(inter2.Start))) pts.Add(inter2.Start);
            if (IsBetween0and1(inter1.Param(inter2.End))) pts.Add(inter2.End);
            if (IsBetween0and1(inter2.Param(inter1.Start))) pts.Add(inter1.Start);
            if (IsBetween0and1(inter2.Param(inter1.End))) pts.Add(inter1.End);

            // Fewer than two kept endpoints means the cuts do not overlap; FurthestPoints then
            // spans the widest pair among up to four points.
            if (pts.Count < 2) return false;

            intlin = Intersect3d.FurthestPoints(pts);

            return true;

        }

        private static bool IsBetween0and1(double v)
        {
            // Both bounds are inclusive, so an endpoint exactly at either end of the other cut
            // still counts.
            if (v >= 0 && v <= 1.0) return true;
            return false;
        }

        /// <summary>
        /// Test intersection using too many cross computations
        /// </summary>
        /// <param name="tri">Triangle</param>
        /// <param name="seg">Line</param>
        /// <param name="pt">Intersection point</param>
        /// <returns>True, if intersection exists</returns>
        public static bool TriangleLine(Triangle3d tri, Line3d seg, out Point3d pt)
        {
            // pt is left as a default Point3d on every false return.
            pt = new Point3d();

            Vector3d e1 = tri.p2 - tri.p1;
            Vector3d e2 = tri.p3 - tri.p1;

            // P runs from the segment's End back to its Start, so det = P·N is positive when the
            // segment runs against the normal.
            Vector3d P = seg.Start - seg.End;

            Vector3d N = e1.Cross(e2); // Normal

            double det = P.Dot(N);

            // A negative det swaps the two edges, which flips N and makes det positive, so the
            // triangle is hit from either side; det of zero (segment parallel to the plane) is
            // rejected below.
            if (det < 0) // no backface test
            {
                e2 = tri.p2 - tri.p1;
                e1 = tri.p3 - tri.p1;

                N = e1.Cross(e2); // Normal

                det = P.Dot(N);
            }

            if (det <= 0.0) return false;

            Vector3d T = seg.Start - tri.p1;

            // u/det is the fraction from Start to End where the plane is crossed, since (Start +
            // t(End−Start) − p1)·N = 0 gives t = T·N / P·N; requiring 0 ≤ u ≤ det keeps the hit on
            // the segment.
            double u = T.Dot(N);

            if (u < 0.0 || u > det) return false;

            // v and vv are the hit's barycentric weights scaled by det; both non-negative with v +
            // vv ≤ det means the hit is inside the triangle, edges included.
            Vector3d Q = P.Cross(T);

            double v = e2.Dot(Q);

            if (v < 0.0 || v > det) return false;

            double vv = -e1.Dot(Q);

            if (vv < 0.0 || v + vv > det) return false;

            double inv_det = 1.0 / det;
            u *= inv_det;

            // With u scaled to 0..1, e.g. u = 0.25 gives the point a quarter of the way from Start
            // to End.
            pt = seg.Start + u * (seg.End - seg.Start);

            return true;

        }

        /// <summary>
        /// Returns w·(u×v), the signed volume of the parallelepiped spanned by the three vectors.
        /// </summary>
        public static double ScalarTriple(Vector3d u,Vector3d v,Vector3d w)
        {
            return w.Dot(u.Cross(v));
        }
        #endregion
        /// <summary>
        /// Each quad adds at most one point, a null from QuadLine meaning no hit; points come in
        /// quad order, not sorted along the line.
        /// </summary>
        public static List<Point3d> IntersectLineTube(Tube3d body, Line3d l)
        {
            List<Point3d> res = new List<Point3d>();
            // loop through all the quads in the body
            foreach (Quad3d q1 in body.BodyQuads)
            {
                Point3d p = Intersect3d.QuadLine(q1, l);
                if (p != null)
                    res.Add(p);
            }
            return res;

        }

        /// <summary>
        /// Casts a ray from p along dir and returns the nearest tube hit in front of p, or null
        /// when there is none.
        /// </summary>
        public static Point3d Project(Tube3d body, Point3d p, Vector3d dir)
        {
            Point3d retval = null;

            // retparam holds the smallest positive parameter so far; hits at or behind p are
            // ignored, e.g. hits at −0.5, 2 and 0.7 return the point at 0.7.
            double retparam = double.MaxValue;
            Line3d l = new Line3d(p, p + dir);
            double tempret;

            // loop through all the quads in the body
            foreach (Quad3d q1 in body.BodyQuads)
            {
                if (Intersect3d.QuadLineParametric2(q1,l, out tempret))
                {
                    if (tempret > 0 && tempret < retparam)
                    {
                        retparam = tempret;
                        retval = l.Eval(tempret);
                    }
                }
            }
            return retval;

        }

        /// <summary>
        /// Join a number of geometries - make sure they close, even - to one polyline
        /// </summary>
        public static List<List<FeatureGeometry>> Join3d(List<FeatureGeometry> l,Point3d start, double acc=0.000001)
        {
            // Each inner list is one chain whose segments run End to Start in sequence.
            List<List<FeatureGeometry>> fgs = new List<List<FeatureGeometry>>();

            LinkList<FeatureGeometry> ll = new LinkList<FeatureGeometry>();

            foreach (FeatureGeometry fg in l)
                ll.AddLast(fg);

            // Sorting by midpoint distance from start makes the segment nearest to start seed the
            // first chain, and each later chain seeds from the nearest leftover segment.
            ll.Sort((a, b) => { double adist = a.MidPoint.Distance(start); double bdist = b.MidPoint.Distance(start); return adist.CompareTo(bdist); }
            );
            
            while (ll.Count > 0)
            {
                // Each chain starts from one segment and grows at either end until no remaining
                // segment touches it.
                List<FeatureGeometry> sect = new List<FeatureGeometry>();
                sect.Add(ll.First.Data);
                ll.EraseFirst();
                while (FindNextAndRemove(sect, ll, acc)) ;

                // Chains of total length 0.0001 or less are discarded, and their segments are
                // already removed from ll.
                if (Length(sect) > 0.0001)
                    fgs.Add(sect);
                
            }
            return fgs;
        }
        static double Length(List<FeatureGeometry> a)
        {
            double res = 0;
            foreach (FeatureGeometry fg in a)
                res += fg.Length;
            return res;
        }
        /// <summary>
        /// Scans the remaining segments in list order and attaches the first whose endpoint lies
        /// within acc of either chain end, reversing it when needed so the chain stays directed;
        /// false ends the growth loop in Join3d.
        /// </summary>
        private static bool FindNextAndRemove(List<FeatureGeometry> a, LinkList<FeatureGeometry> ll, double acc)
        {
            Point3d strt = a[0].Start;
            Point3d end = a[a.Count - 1].End;
            
            for (LinkListNode<FeatureGeometry > ln = ll.First; ln != null; ln = ln.Next)
            {
                FeatureGeometry fg = ln.Data;
                
                Point3d curstart = fg.Start;
                Point3d curend = fg.End;
                

                // A segment whose Start meets the chain's Start is reversed before prepending, so
                // its End then meets the chain's Start.
                if (strt.Distance(curstart) <= acc)
                {
                    ll.Erase(ln);
                    fg.Reverse();
                    a.Insert(0, fg);
                    return true;
                }
                else if (strt.Distance(curend) <= acc)
                {
                    ll.Erase(ln);
                    a.Insert(0, fg);
                    return true;
                }
                else if (end.Distance(curstart) <= acc)
                {
                    ll.Erase(ln);
                    a.Add(fg);
                    return true;
                }
                else if (end.Distance(curend) <= acc)
                {
                    ll.Erase(ln);
                    fg.Reverse();
                    a.Add(fg);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns double.MaxValue for an empty list.
        /// </summary>
        public static double Distance(Point3d pt, List<FeatureGeometry> l)
        {
            double retval = double.MaxValue;
            foreach (FeatureGeometry fg in l)
            {
                double d = fg.Distance(pt);
                if (d < retval)
                    retval = d;
            }
            return retval;
        }

        #region shit
        /// <summary>
        /// Calculates the convex hull of an area and it inner bounded polylines
        /// as triangles - its like corner brute force/soft ....
        /// </summary>
        public static List<Triangle3d> TriangulateConvexHole(Poly2d outerply, Poly2d innerply)
        {
            // Starting from inner node 0 and its closest outer node, each step emits one flat
            // triangle at z = 0, advancing either the inner or the outer ring; the step count
            // equals the two rings' combined edge count.
            int ii = 0;
            int io = outerply.ClosestNode(innerply[ii]);
            List<Triangle3d> tris = new List<Triangle3d>();
            int ecnt = outerply.EdgeCount + innerply.EdgeCount;

            bool first = true;
            for (int i = 0; i < ecnt; i++)
            {
                Point2d op = outerply[io];
                Point2d ip = innerply[ii];

                int iin = (ii + 1) % innerply.NodeCount;
                int ion = (io + 1) % outerply.NodeCount;


                // The inner ring advances while its next node is not left of the line from the
                // outer node to the inner node; once it wraps back to node 0, the first flag keeps
                // it there and only the outer ring advances.
                if ((first || ii != 0) &&innerply[iin].Side(op, ip) != Side.Left)
                {
                    Point2d ip2 = innerply[iin];
                    Triangle3d tri = new Triangle3d(new Point3d(op.x, op.y, 0), new Point3d(ip.x, ip.y, 0), new Point3d(ip2.x, ip2.y, 0));

                    

                    tris.Add(tri);
                    ii = iin;
                    first = false;
                }
                else
                {
                    Point2d op2 = outerply[ion];
                    Triangle3d tri = new Triangle3d(new Point3d(op.x, op.y, 0), new Point3d(ip.x, ip.y, 0), new Point3d(op2.x, op2.y, 0));
                    tris.Add(tri);
                    io = ion;
                }
            }
            
            return tris;
        }
        #endregion

        /// <summary>
        /// Replaces each straight edge by points lying on that edge, adding more where the edge
        /// strays further from a circle about the origin; arcs are copied unchanged.
        /// </summary>
        public static Poly2d DivideStraightSegments(Poly2d ply, double err = 0.1)
        {
            Point2d origo = Point2d.Origo;
            Poly2d res = new Poly2d();

            foreach (Arc2d a in ply)
            {
                if (a.Linear)
                {
                    List<Point2d> la = new List<Point2d>();
                    RecursiveCalcDivisions(origo, new Line2d(a.X1, a.Y1, a.X2, a.Y2), err, la);

                    ToleranceAdd(res, a.Start);
                    foreach (Point2d pt in la)
                        ToleranceAdd(res, pt);
                    ToleranceAdd(res, a.End);
                }
                else
                    res.Add(a);
            }

            // Closure is attempted only when the source polygon was closed, before Clean removes
            // near-duplicates at 0.0001.
            if (ply.Closed)
                res.TryClose(0.000001);

            res.Clean(0.0001);
            return res;
        }

        private static void ToleranceAdd(Poly2d ply, Point2d pt)
        {
            // Skips a point within 0.0001 of the last node, so an edge's start does not repeat the
            // previous edge's end.
            if (!(ply.NodeCount > 0 && ply.Last.Distance(pt) <= 0.0001))
                ply.Add(pt);
        }


        private static void RecursiveCalcDivisions(Point2d org, Line2d l, double maxerr, List<Point2d> splitpts)
        {
            // divpt lies at the average endpoint radius in the direction of the midpoint, and cpa
            // is where the line toward it crosses the edge; e.g. edge (10,−1)–(10,1) gives len ≈
            // 10.05, divpt (10.05,0), cpa (10,0), a gap of 0.05, so no split at err 0.1.
            double len = (org.Distance(l.Start) + org.Distance(l.End)) * 0.5;
            Point2d mp = l.MidPoint;
            Point2d divpt = org.Polar(org.Angle(mp), len);
            Point2d cpa;
            // When no crossing is found, the edge is left undivided.
            if (!Intersect2d.LineLine(l, new Line2d(org, divpt), out cpa))
                return;

            if (divpt.Distance(cpa) >= maxerr)
            {
                // Recursing on the first half before adding cpa and on the second half after keeps
                // split points ordered from Start to End.
                RecursiveCalcDivisions(org, new Line2d(l.Start, mp), maxerr, splitpts);
                splitpts.Add(cpa);
                RecursiveCalcDivisions(org, new Line2d(mp, l.End), maxerr, splitpts);
            }
        }

        static string P2STR(Point3d p)
        {
            return p.ToString();
        }
        /// <summary>
        /// Shows a blocking message box naming the file, then writes one line per segment joining
        /// its Start and End with "&amp;".
        /// </summary>
        public static void DebugDumpScript(string filename, List<FeatureGeometry> f)
        {
            MessageBox.Show("احفظ السيناريو في " + filename);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("var points = Array()");
            foreach (FeatureGeometry ff in f)
            {
                sb.AppendLine("points(points.Count) = " + P2STR(ff.Start) + "&" + P2STR(ff.End));
                sb.AppendLine("");
            }
            System.IO.File.WriteAllText(filename, sb.ToString());
        }

        /// <summary>
        /// Writes the first Start and then every End, so it yields a point chain only for an
        /// already chained list; f[0] throws on an empty list.
        /// </summary>
        public static void DebugDumpPoly(string filename, List<FeatureGeometry> f)
        {
            MessageBox.Show("احفظ البولي في " + filename);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Poly2d p = new Poly2d();");
            sb.AppendLine("p.CCW = false;");
            sb.AppendLine(P2STR(f[0].Start));
            foreach (FeatureGeometry ff in f)
            {
                sb.AppendLine(P2STR(ff.End));
            }
            sb.AppendLine("");
            System.IO.File.WriteAllText(filename, sb.ToString());
        }

        /// <summary>
        /// A non-empty chain gives Count + 1 points; leadin reflects only the first segment.
        /// </summary>
        public static List<Point3d> GeometriesToPoints(List<FeatureGeometry> geom, out bool leadin)
        {
            List<Point3d> pts = new List<Point3d>();
            leadin = false;
            if (geom.Count == 0)
                return pts;

            pts.Add(geom[0].Start);
            leadin = geom[0].IsLead;

            foreach (FeatureGeometry fg in geom)
                pts.Add(fg.End);

            return pts;
        }

        internal static bool IsClosed(List<FeatureGeometry> fgeom)
        {
            if (fgeom.Count <= 1)
                return false;
            // At least two segments are required; the 0.000001 closure tolerance matches Join3d's
            // default acc.
            return fgeom[0].Start.Distance(fgeom[fgeom.Count - 1].End) < 0.000001;
        }






      
    }
}
