/*
 * Orders SObj shapes into rows, each a list in travel order, reversing shapes so each exit end
 * leads to the next entry end. SObj caches a centre point, a bounding box and two rays pointing
 * outward from the polyline's ends; Reverse and Rotate keep these caches in step with the
 * polyline. Strategies include grid-based chaining with distance and angle limits, nearest-end
 * greedy, bands along a rotated axis, and radial spokes, rings or columns around a centre. Except
 * for SlitSortDirectional, which works on a copy, the Sort methods remove items from the list they
 * are given, and most flip shapes in place.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Windows.Forms;


namespace DALVEREX.DORROTRA.CAD {

    /// <summary>
    /// pt is a shape end, and dir is a unit vector pointing away from the shape at that end.
    /// </summary>
    public class SRay {
        public Point2d pt;
        public Vector2d dir;
        public SRay(Point2d pt, Vector2d v) { this.pt = pt; dir = v; }

        /// <summary>
        /// Returns 0 when the two rays point in opposite directions, meaning travel continues
        /// straight from this end into the other shape's entry end; PI/2 means a right-angle turn.
        /// </summary>
        internal double TurnAngle(SRay sr) {
            return Math.Abs(dir.DifferentialAngle(-sr.dir));
        }

        /// <summary>
        /// Returns true when p is within dist of pt and within fov radians either side of dir.
        /// Example: with dir along +X, fov PI/4 and dist 10, the point (5,3) is about 5.8 away at
        /// about 31 degrees and lies inside; (5,6) at about 50 degrees lies outside.
        /// </summary>
        internal bool InSector(Point2d p, double dist, double fov) {
            Vector2d dp = new Vector2d(pt, p);
            double a = Math.Abs(dir.DifferentialAngle(dp));
            if (pt.Distance(p)>dist || a > fov) {
                return false;
            }
           
            return true;
        }
    }



    public class SObj:IExtents2d {
        public Poly2d pl;
        public SRay p1, p2;
        public Extents2d bb;
        /// <summary>
        /// Holds the midpoint for an open polyline and the centroid for a closed one; MinX and MinY
        /// return this point's coordinates.
        /// </summary>
        public Point2d pmid;
        /// <summary>
        /// Set by SlitSortDirectional once an object is placed in a row, so later searches skip it.
        /// </summary>
        public bool Used;
        public Turtle.GFXPath path;
        public int cnt = -1;

        public SObj() {
        }

        public SObj(Poly2d pl, int cnt) {
            this.cnt = cnt;
            this.pl = pl;
            pmid = pl.Midpoint();
            if (pl.Closed == true) {
                pmid = pl.Centroid;
            }
      
            bb = pl.Extents;
            double a,b;
            // Reads the directions at parameters 0 and 1; the start direction is turned by PI so
            // both rays point outward from the shape.
            pl.Eval(0, out a);
            pl.Eval(1, out b);
            p1 = new SRay(pl.Start, Vector2d.CreateFromAngleAndLength(a + Math.PI, 1));
            p2 = new SRay(pl.End, Vector2d.CreateFromAngleAndLength(b, 1));
            path = DirectDrawUtil.ToPath(pl);
        }

        public double MinY{
            get{
                return pmid.y;
            }
        }

        public double MinX {
            get {
                return pmid.x;
            }
        }

        public Extents2d Extents {
            get {
                return bb;
            }
        }

        /// <summary>
        /// Swapping the rays is enough: after the polyline is reversed, the old end ray, which
        /// still points outward, becomes the start ray.
        /// </summary>
        public void Reverse() {
            pl.Reverse();
            Calc.Swap(ref p1, ref p2);
        }
        /// <summary>
        /// Recomputes every cached value, because all of them move with the polyline.
        /// </summary>
        internal void Rotate(double v) {
            pl.Rotate(v);
            pmid = pl.Midpoint();
            if (pl.Closed == true) {
                pmid = pl.Centroid;
            }
            bb = pl.Extents;
            double a, b;
            pl.Eval(0, out a);
            pl.Eval(1, out b);
            p1 = new SRay(pl.Start, Vector2d.CreateFromAngleAndLength(a + Math.PI, 1));
            p2 = new SRay(pl.End, Vector2d.CreateFromAngleAndLength(b, 1));
            path = DirectDrawUtil.ToPath(pl);
        }
    }

    public class SlitSortDirectional {


        /// <summary>
        /// Clears Used on each item, indexes everything in a 20x20 grid over the combined extents,
        /// then sorts by the nearer end to startpos. Example: ends at distances 3 and 8 give key 9
        /// (squared), which beats ends at 4 and 5 with key 16. Rows are then grown from the front
        /// of the list until it is empty, and the rows are ordered. Returns null when Escape is
        /// pressed.
        /// </summary>
        public static List<List<SObj>> Sort(List<SObj> objsin, double dist, double fov, Point2d startpos) {
            List<SObj> objs = new List<SObj>();
            foreach (var item in objsin) {
                objs.Add(item);
            }
            Extents2d ext = new Extents2d();
            foreach (var item in objs) {
                item.Used = false;
                ext.Append(item.Extents);
            }

            // The grid lets FindNext test only the objects near the searched end.
            GeometryGrid2d<SObj> grid = new GeometryGrid2d<SObj>(ext, 20, 20);
            foreach (var item in objs) {
                grid.Add(item);
            }
            objs.Sort(delegate (SObj a, SObj b) {
                var aa = Math.Min(a.p1.pt.SquaredDistance(startpos), a.p2.pt.SquaredDistance(startpos));
                var bb = Math.Min(b.p1.pt.SquaredDistance(startpos), b.p2.pt.SquaredDistance(startpos));
                return aa.CompareTo(bb);
            });

            List<List<SObj>> rows = new List<List<SObj>>();
            while (objs.Count > 0) {
                rows.Add(CollectRow(objs, dist, fov, grid));
                // DoEvents processes pending messages, so the Escape check can see a key press
                // during long runs.
                System.Windows.Forms.Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) {
                    return null;
                }
            }
            return SortRows(rows);
        }

        /// <summary>
        /// Keeps the first collected row first, then repeatedly appends the remaining row whose
        /// end-point polygon is closest to the polygon of the row appended last.
        /// </summary>
        private static List<List<SObj>> SortRows(List<List<SObj>> rows) {
            Dictionary<List<SObj>, Poly2d> dict = new Dictionary<List<SObj>, Poly2d>();
            foreach (var item in rows) {
                dict[item] = GetPoly(item);
            }

            List<List<SObj>> res = new List<List<SObj>>();

            res.Add(rows[0]);
            rows.RemoveAt(0);
            while (rows.Count > 0) {
                Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) {
                    return null;
                }
                var nextr = FindNextRow(res, rows, dict);
                rows.Remove(nextr);
                res.Add(nextr);
            }
            return res;
        }

        /// <summary>
        /// Joins both ends of every object into one polyline, used only to measure distances
        /// between rows.
        /// </summary>
        private static Poly2d GetPoly(List<SObj> r) {
            Poly2d pl = new Poly2d();
            foreach (var item in r) {
                pl.Add(item.p1.pt);
                pl.Add(item.p2.pt);
            }
            return pl;
        }

        private static List<SObj> FindNextRow(List<List<SObj>> res, List<List<SObj>> rows, Dictionary<List<SObj>, Poly2d> dict) {
            List<SObj> r = null;
            var dist = double.MaxValue;
            var c = dict[res[res.Count - 1]];
            foreach (var item in rows) {
                var poly = dict[item];
                var d = Distance2d.PolyPoly(c, poly, true);
                if (d < dist) {
                    dist = d;
                    r = item;
                }
            }
            return r;
        }

        /// <summary>
        /// Reverses the order and every object, so the row still runs consistently, and the first
        /// object's open start becomes the row's tail end.
        /// </summary>
        private static void Reverse(List<SObj> res) {
            res.Reverse();
            foreach (var item in res) {
                item.Reverse();
            }
        }

        /// <summary>
        /// Grows a chain from objs[0] in both directions. It first looks beyond the first object's
        /// start ray; a hit reverses the row, so that end becomes the tail, and the new object is
        /// appended. Otherwise it extends from the last object's end ray. The row is finished when
        /// neither end finds a candidate.
        /// </summary>
        private static List<SObj> CollectRow(List<SObj> objs, double dist, double fov, GeometryGrid2d<SObj> grid) {
            List<SObj> res = new List<SObj>();
            objs[0].Used = true;
            res.Add(objs[0]);
            objs.RemoveAt(0);

            while (true) {
                if (CoreAPI.IsEscapeDown()) {
                    return null;
                }
                var next = FindNext(res[0].p1, objs, dist, fov, grid);
                if (next == null) {
                    var next2 = FindNext(res[res.Count - 1].p2, objs, dist, fov, grid);
                    if (next2 == null) {
                        return res;
                    }
                    else {
                        res.Add(next2);
                        objs.Remove(next2);
                        next2.Used = true;
                    }
                }
                else {
                    Reverse(res);
                    res.Add(next);
                    objs.Remove(next);
                    next.Used = true;
                }
            }
        }

        /// <summary>
        /// Looks at unused grid items whose box lies within dist (plus 0.001) of the ray origin. An
        /// end qualifies if it lies in the sector and the turn is under 90 degrees. The winner has
        /// the smallest perpendicular distance to the ray's infinite line. Example: for a ray at
        /// the origin along +X, an end at (5,0.2) scores 0.2 and beats one at (1,0.5). A winning p2
        /// reverses the object, so it is entered at p1.
        /// </summary>
        private static SObj FindNext(SRay last, List<SObj> objs, double dist, double fov, GeometryGrid2d<SObj> grid) {
            SObj r = null;
            double d = double.MaxValue;
            Line2d l = new Line2d(last.pt, last.pt + last.dir);
            Extents2d ext = new Extents2d(last.pt, last.pt);
            ext.Offset(dist + 0.001);
            var items = grid.Collect(ext);
            foreach (SObj item in items) {
                if (item.Used == true) {
                    continue;
                }

                var ra1 = last.TurnAngle(item.p1);
                var ra2 = last.TurnAngle(item.p2);

                bool b1, b2;


                b1 = last.InSector(item.p1.pt, dist, fov);
                b2 = last.InSector(item.p2.pt, dist, fov);
                var dd1 = l.DistanceInfinite(item.p1.pt);
                var dd2 = l.DistanceInfinite(item.p2.pt);
                if (b1 ==true && dd1 < d && ra1 < Math.PI / 2) {
                    r = item;
                    d = dd1;
                }
                if (b2 ==true && dd2 < d && ra2 < Math.PI / 2) {
                    item.Reverse();
                    r = item;
                    d = dd2;
                }

            }
            return r;
        }

    }



    public class SlitSortClosest {


        /// <summary>
        /// Builds a single row greedily from last, always taking the object with the nearest end,
        /// until objs is empty.
        /// </summary>
        public static List<List<SObj>> Sort(List<SObj> objs, Point2d last) {
            List<List<SObj>> rows = new List<List<SObj>>();
       
            rows.Add(new List<SObj>());
            while (objs.Count > 0) {
                SObj next = FindNext(last, objs);
                objs.Remove(next);
                rows[0].Add(next);
                // After any reversal p2 is the exit end. Example: from (0,0), an object with ends
                // (5,0) and (1,0) is reversed, entered at (1,0), and the next search starts at
                // (5,0).
                last = next.p2.pt;
            }
            return rows;
        }

      

        /// <summary>
        /// Reverses an object when its p2 beats the best distance so far, so the chosen object is
        /// entered at p1.
        /// </summary>
        private static SObj FindNext(Point2d last, List<SObj> objs) {
            SObj r = null;
            double d = double.MaxValue;
            foreach (SObj item in objs) {
              
                var dd1 = last.Distance(item.p1.pt);
                var dd2 = last.Distance(item.p2.pt);
                if (dd1 < d ) {
                    r = item;
                    d = dd1;
                }
                if (dd2 < d) {
                    item.Reverse();
                    r = item;
                    d = dd2;
                }

            }
            return r;
        }

    }






    public class SlitSortLinear {

        /// <summary>
        /// Rotates everything by -ang so rows run along X, sorts by centre Y, cuts bands, sorts
        /// each band by X and connects it, then rotates back by ang. Example with acc 0.5: Y values
        /// 0, 0.3, 0.6 and 1.0 form rows {0, 0.3} and {0.6, 1.0}.
        /// </summary>
        public static List<List<SObj>> Sort(List<SObj> objs, double acc, double ang) {
            foreach (var item in objs) {
                item.Rotate(-ang);
            }
            objs.Sort(delegate (SObj a, SObj b) {
                return a.MinY.CompareTo(b.MinY);
            });
            List<List<SObj>> rows = new List<List<SObj>>();
            while (objs.Count > 0) {
                List<SObj> row = CollectRow(objs, acc);
                if (row.Count <= 0) {
                    break;
                }
                row.Sort(delegate (SObj a, SObj b) {
                    return a.MinX.CompareTo(b.MinX);
                });
                ConnectRow(row);
                rows.Add(row);
            }
            foreach (List<SObj> row in rows) {
                foreach (SObj item in row) {
                    item.Rotate(ang);
                }
            }
            return rows;
        }

        /// <summary>
        /// Makes the first object run toward +X. Each later object is flipped when its p2 is nearer
        /// the previous exit than its p1, which keeps the hops short.
        /// </summary>
        private static void ConnectRow(List<SObj> row) {
            if (row.Count <= 0) {
                return;
            }
            if (row[0].p2.pt.x < row[0].p1.pt.x) {
                row[0].Reverse();
            }
            for (int i = 1; i < row.Count; i++) {
                double d = row[i - 1].p2.pt.Distance(row[i].p1.pt);
                if (row[i - 1].p2.pt.Distance(row[i].p2.pt) < d) {
                    row[i].Reverse();
                }
            }
        }

        /// <summary>
        /// The band is measured from the first object's Y rather than chained, so a row spans at
        /// most acc. It relies on the list being sorted by MinY.
        /// </summary>
        private static List<SObj> CollectRow(List<SObj> points, double acc) {
            List<SObj> row = new List<SObj>();
            if (points.Count <= 0) {
                return row;
            }
            row.Add(points[0]);
            points.RemoveAt(0);
            var minY = row[0].MinY;
            while (true) {
                if (points.Count <= 0 || points[0].MinY > minY + acc) {
                    break;
                }
                row.Add(points[0]);
                points.RemoveAt(0);
            }
            return row;
        }

    }



    public class SlitSortRadial1 {

        /// <summary>
        /// Forms spokes: objects sorted by angle around center are grouped while their centres lie
        /// within acc of the line through center and the first centre. Each spoke is then sorted
        /// outward by distance.
        /// </summary>
        public static List<List<SObj>> Sort(List<SObj> objs, double acc, Point2d center) {
            objs.Sort(delegate (SObj a, SObj b) {
                var o1 = center.Angle(a.pmid);
                var o2 = center.Angle(b.pmid);
                return o1.CompareTo(o2);
            });
            List<List<SObj>> rows = new List<List<SObj>>();
            while (objs.Count > 0) {
                List<SObj> row = CollectRow(objs, acc, center);
                if (row.Count <= 0) {
                    break;
                }
                row.Sort(delegate (SObj a, SObj b) {
                    var o1 = center.Distance(a.pmid);
                    var o2 = center.Distance( b.pmid);
                    return o1.CompareTo(o2);
                });
                ConnectRow(row, center);
                rows.Add(row);
            }
            return rows;
        }

        private static void ConnectRow(List<SObj> row, Point2d center) {
            if (row.Count <= 0) {
                return;
            }
            // Orients the first object so it runs away from center.
            if (center.Distance( row[0].p2.pt) < center.Distance( row[0].p1.pt)) {
                row[0].Reverse();
            }
            for (int i = 1; i < row.Count; i++) {
                double d = row[i - 1].p2.pt.Distance(row[i].p1.pt);
                if (row[i - 1].p2.pt.Distance(row[i].p2.pt) < d) {
                    row[i].Reverse();
                }
            }
        }

        /// <summary>
        /// Uses the perpendicular distance to the infinite line through center and the first
        /// object's centre.
        /// </summary>
        private static List<SObj> CollectRow(List<SObj> points, double acc, Point2d center) {
            List<SObj> row = new List<SObj>();
            if (points.Count <= 0) {
                return row;
            }
            row.Add(points[0]);
            points.RemoveAt(0);
            var line = new Line2d(center, row[0].pmid);
            while (true) {
                if (points.Count<=0 || line.DistanceInfinite(points[0].pmid) > acc) {
                    break;
                }
                row.Add(points[0]);
                points.RemoveAt(0);
            }
            return row;
        }

    }


    public class SlitSortRadial2 {

        /// <summary>
        /// Forms rings: objects sorted by distance from center are grouped while within acc of the
        /// first object's distance. Each ring is then sorted by angle around center.
        /// </summary>
        public static List<List<SObj>> Sort(List<SObj> objs, double acc, Point2d center) {
            objs.Sort(delegate (SObj a, SObj b) {
                var o1 = center.Distance(a.pmid);
                var o2 = center.Distance(b.pmid);
                return o1.CompareTo(o2);
            });
            List<List<SObj>> rows = new List<List<SObj>>();
            while (objs.Count > 0) {
                List<SObj> row = CollectRow(objs, acc, center);
                if (row.Count <= 0) {
                    break;
                }
                row.Sort(delegate (SObj a, SObj b) {
                    var o1 = center.Angle(a.pmid);
                    var o2 = center.Angle(b.pmid);
                    return o1.CompareTo(o2);
                });
                ConnectRow(row, center);
                rows.Add(row);
            }
            return rows;
        }

        private static void ConnectRow(List<SObj> row, Point2d center) {
            if (row.Count <= 0) {
                return;
            }
            // Orients the first object so its angle around center increases from start to end.
            if (center.Angle(row[0].p2.pt) < center.Angle(row[0].p1.pt)) {
                row[0].Reverse();
            }
            for (int i = 1; i < row.Count; i++) {
                double d = row[i - 1].p2.pt.Distance(row[i].p1.pt);
                if (row[i - 1].p2.pt.Distance(row[i].p2.pt) < d) {
                    row[i].Reverse();
                }
            }
        }

        /// <summary>
        /// Like the linear banding, the tolerance is measured from the ring's first object, not
        /// chained.
        /// </summary>
        private static List<SObj> CollectRow(List<SObj> points, double acc, Point2d center) {
            List<SObj> row = new List<SObj>();
            if (points.Count <= 0) {
                return row;
            }
            row.Add(points[0]);
            points.RemoveAt(0);
            var dist = center.Distance(row[0].pmid);
            while (true) {
                if (points.Count <= 0 || Math.Abs(dist - center.Distance(points[0].pmid)) > acc) {
                    break;
                }
                row.Add(points[0]);
                points.RemoveAt(0);
            }
            return row;
        }

    }


    public class SlitSortRadial3 {

        /// <summary>
        /// Builds the same rings as SlitSortRadial2, then transposes them into columns, the i-th
        /// object by angle from each ring, each connected outward. Example: 3 rings of 4 objects
        /// give 4 columns of 3. Returns null when ring sizes differ.
        /// </summary>
        public static List<List<SObj>> Sort(List<SObj> objs, double acc, Point2d center) {
            // CollectRow empties objs, so this copy lets the caller's list be refilled on failure.
            List<SObj> objsx = new List<SObj>(objs);
            objs.Sort(delegate (SObj a, SObj b) {
                var dist1 = center.Distance(a.pmid);
                var dist2 = center.Distance(b.pmid);
                return dist1.CompareTo(dist2);
            });
            List<List<SObj>> rows = new List<List<SObj>>();
            while (objs.Count > 0) {
                List<SObj> row = CollectRow(objs, acc, center);
                if (row.Count <= 0) {
                    break;
                }
                row.Sort(delegate (SObj a, SObj b) {
                    var o1 = center.Angle(a.pmid);
                    var o2 = center.Angle(b.pmid);
                    return o1.CompareTo(o2);
                });
                rows.Add(row);
            }
            // Columns only make sense when every ring holds the same number of objects.
            int cnt = rows[0].Count;
            foreach (List<SObj> row in rows) {
                if (row.Count != cnt) {
                    objs.AddRange(objsx);
                    return null;
                }
            }

            List<List<SObj>> res = new List<List<SObj>>();
            for (int i = 0; i < cnt; i++) {
                List<SObj> clm = new List<SObj>();
                foreach (List<SObj> r in rows) {
                    clm.Add(r[i]);
                }
                ConnectCol(clm, center);
                res.Add(clm);
            }

            return res;
        }

        private static void ConnectCol(List<SObj> row, Point2d center) {
            if (row.Count <= 0) {
                return;
            }
            // Orients each column's first object, the innermost one, so it runs away from center.
            if (center.Distance(row[0].p2.pt) < center.Distance(row[0].p1.pt)) {
                row[0].Reverse();
            }
            for (int i = 1; i < row.Count; i++) {
                double d = row[i - 1].p2.pt.Distance(row[i].p1.pt);
                if (row[i - 1].p2.pt.Distance(row[i].p2.pt) < d) {
                    row[i].Reverse();
                }
            }
        }

        private static void ConnectRow(List<SObj> row, Point2d center) {
            if (row.Count <= 0) {
                return;
            }
            if (center.Angle(row[0].p2.pt) < center.Angle(row[0].p1.pt)) {
                row[0].Reverse();
            }
            for (int i = 1; i < row.Count; i++) {
                double d = row[i - 1].p2.pt.Distance(row[i].p1.pt);
                if (row[i - 1].p2.pt.Distance(row[i].p2.pt) < d) {
                    row[i].Reverse();
                }
            }
        }

        private static List<SObj> CollectRow(List<SObj> points, double acc, Point2d center) {
            List<SObj> row = new List<SObj>();
            if (points.Count <= 0) {
                return row;
            }
            row.Add(points[0]);
            points.RemoveAt(0);
            var dist = center.Distance(row[0].pmid);
            while (true) {
                if (points.Count <= 0 || Math.Abs(dist - center.Distance(points[0].pmid)) > acc) {
                    break;
                }
                row.Add(points[0]);
                points.RemoveAt(0);
            }
            return row;
        }

    }
}
