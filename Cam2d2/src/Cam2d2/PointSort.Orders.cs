/*
 * Orders lists of 2D points into a visiting sequence, mostly by cutting them into horizontal rows
 * and walking those rows alternately left to right and right to left so that moves between
 * neighbours stay short. Each PointSort subclass pairs a Sort method with the reference position
 * (top-left, bottom-left, centroid or leadin) that SortPosition reports for it. PointSortCreated
 * and PointSortManual keep the given order, and PointSortSpread shuffles and swaps points to push
 * neighbours apart. PointSortZigZag rotates or mirrors the points so that its start corner becomes
 * the lower left. Unless a regular grid is requested, AlphaSort then tries 299 strip counts,
 * trades points between neighbouring rows and maps the points back. Several sorters sort,
 * transform or empty the list they are given, so callers should not rely on its contents
 * afterwards.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cam2d2
{
    /// <summary>
    /// As to give smooth movements, remove stops and block move for as little time as possible from group to group
    /// both leadins or centroids can be used but centroids are prefferd
    /// </summary>
    public class PointSortUpDown2
    {
        /// <summary>
        ///  Sort stage 1: sorting all y coordinates to connected sets
        ///  Sort stage 2: sorting all y coordinates connected sets with ascending y coordinate
        ///  Sort stage 3: sorting all x coordinates in each set
        ///  Sort stage 4: reverse a set when its last point is closer to the previous set
        ///  Sort stage 5: combine sets
        /// </summary>
        public static List<Point2d> Sort(List<Point2d> points, double acc)
        {
            // Sorts the caller's list in place by ascending y, which CollectPoints relies on; the
            // loop below removes every point, so the caller's list is empty on return.
            points.Sort(delegate (Point2d a, Point2d b) { return a.y.CompareTo(b.y); });

            List<Point2d> final = new List<Point2d>();
            while (points.Count > 0)
            {
                // Each call removes one row from the front: the lowest remaining point plus every
                // following point whose y is at most acc above it. The anchor is that first
                // point's y, not the last point added, so with acc 1 the ys 0, 0.6 and 1.2 give
                // the rows {0, 0.6} and {1.2}.
                List<Point2d> lres = CollectPoints(points, acc);
                if (lres.Count <= 0)
                    break;

                lres.Sort(delegate (Point2d a, Point2d b) { return a.x.CompareTo(b.x); });
                // The first row has no predecessor to compare with, so it stays in ascending x.
                if (final.Count <= 0)
                {
                    final.AddRange(lres);
                    continue;
                }
                // d1 and d2 are the jumps from the last placed point to the row's left and right
                // ends. For a last point at (10,0) and a row from (0,1) to (9,1), d2 is about 1.4
                // against d1 about 10.05, so the row is walked right to left.
                double d1 = final[final.Count - 1].Distance(lres[0]);
                double d2 = final[final.Count - 1].Distance(lres[lres.Count - 1]);

                if (d2 < d1)
                    lres.Reverse();

                final.AddRange(lres);
            }
            return final;
        }

        /// <summary>
        /// Precondition: points is sorted by ascending y. Points are taken only from the front, so
        /// lres keeps that order, and an empty points list gives an empty result.
        /// </summary>
        private static List<Point2d> CollectPoints(List<Point2d> points, double acc)
        {
            List<Point2d> lres = [];
            if (points.Count <= 0)
                return lres;

            lres.Add(points[0]);
            points.RemoveAt(0);

            double y = lres[0].y;

            // Stops at the first point more than acc above the anchor; a point exactly at y + acc
            // still joins the row.
            while (points.Count > 0 && points[0].y <= y + acc)
            {
                lres.Add(points[0]);
                points.RemoveAt(0);
            }
            return lres;
        }
    }
    /// <summary>
    /// StartTopLeft, StartBottomLeft, zigzag
    /// As to give smooth movements, remove stops and block move for as little time as possible from group to group
    /// both leadins or centroids can be used but centroids are prefferd
    /// </summary>
    public class PointSortUpDown : PointSort
    {
        /// <summary>
        /// Tolerance on y: points within acc of the current row's y count as lying on that row.
        /// </summary>
        private double acc;

        public override PointSortPosition SortPosition()
        {
            // Reports the corner Sort starts from: bottom-left when downtoup is set, otherwise
            // top-left.
            if (!downtoup)
                return PointSortPosition.TopLeft;
            else
                return PointSortPosition.BottomLeft;
        }

        /// <summary>
        /// Defaults to bottom-up, but the constructor always overwrites it.
        /// </summary>
        private bool downtoup = true;
        public PointSortUpDown(bool downtoup, double acc)
        {
            this.downtoup = downtoup;
            this.acc = acc;
        }

        public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos)
        {
            // Works on a linked copy so that chosen points can be unlinked as they are picked; the
            // caller's list is not changed.
            LinkedList<Point2d> all = new LinkedList<Point2d>(points);
            // Fewer than two points need no ordering, and the same list instance is returned.
            if (all.Count < 2)
                return points;

            Extents2d ext = new Extents2d();
            foreach (Point2d p in points)
                ext.Append(p);

            // The startpos argument is replaced by a corner of the points' bounding box,
            // bottom-left going up and top-left going down; endpos is not used.
            startpos = ext.TopLeft;
            if (downtoup)
                startpos = ext.BottomLeft;

            // ly is the y of the row being worked; it starts at the corner's y, so the first pick
            // favours points on the first row.
            double ly = startpos.Y;
            LinkedList<Point2d> res = new LinkedList<Point2d>();
            res.AddLast(FindClosestAndRemove(startpos, ly, all));

            while (all.Count > 0)
            {
                // Each pick is made from the last placed point, so the path grows as a
                // nearest-neighbour chain held on the current row until that row is used up.
                Point2d p = FindClosestAndRemove(res.Last.Value, ly, all);
                res.AddAfter(res.Last, p);
                // The current row's y is followed only when the new point is more than acc away
                // from ly.
                if (!Calc.Equals(res.Last.Value.Y, ly, acc))
                    ly = res.Last.Value.Y;
            }
            return [.. res];
        }

        /// <summary>
        /// Precondition: points is not empty, since the first node is read without a check. Scans
        /// every node once and keeps a best candidate. A point within acc of lasty beats one
        /// outside it, and between two such row points the nearer to pos wins. Between two off-row
        /// points, the nearer wins when their ys match within acc; otherwise the lower wins going
        /// up and the higher going down. Distance ties go to the later node.
        /// </summary>
        private Point2d FindClosestAndRemove(Point2d pos, double lasty, LinkedList<Point2d> points)
        {
            // closest in x, alla y< lasty preffered

            double dist, dy, tdist, tdy;
            LinkedListNode<Point2d> entity = points.First;
            LinkedListNode<Point2d> entity1 = entity;
            dist = entity1.Value.SquaredDistance(pos);
            dy = Math.Abs(entity1.Value.Y - lasty);

            entity = entity.Next;
            while (entity != null)
            {
                tdist = entity.Value.SquaredDistance(pos);
                tdy = Math.Abs(entity.Value.Y - lasty);

                // Example with downtoup, lasty 0, acc 0.5 and pos (0,0), seeing (5,0.2), (1,3) and
                // (2,0.1) in turn: (5,0.2) is on the row, (1,3) is off it and skipped, and (2,0.1)
                // is on the row and nearer, so it is chosen.
                if (tdy <= acc && dy > acc) //had to drop, this must be taken
                {
                    dist = tdist;
                    dy = tdy;
                    entity1 = entity;
                }
                else if (tdy > acc && dy <= acc)
                {
                }
                else if (tdy <= acc && dy <= acc)
                {
                    if (tdist <= dist)
                    {
                        dist = tdist;
                        dy = tdy;
                        entity1 = entity;
                    }
                }
                else if (Calc.Equals(entity.Value.Y, entity1.Value.Y, acc))
                {
                    if (tdist <= dist)
                    {
                        dist = tdist;
                        dy = tdy;
                        entity1 = entity;
                    }
                }
                else
                {
                    // When neither point is on the row and their ys differ, distance is ignored
                    // and the point lying further back against the travel direction wins.
                    if (downtoup)
                    {
                        if (entity.Value.Y < entity1.Value.Y)
                        {
                            dist = tdist;
                            dy = tdy;
                            entity1 = entity;
                        }
                    }
                    else
                    {
                        if (entity.Value.Y > entity1.Value.Y)
                        {
                            dist = tdist;
                            dy = tdy;
                            entity1 = entity;
                        }
                    }
                }
                entity = entity.Next;
            }


            Point2d ret = entity1.Value;
            // Unlinking the chosen node shrinks the pool, so the caller's loop ends after one pick
            // per point.
            points.Remove(entity1);
            return ret;

        }
    }
    /// <summary>
    /// Creates a regular positioned grid, as good as possible
    /// </summary>
    public class PointSortRegGrid : PointSort
    {
        /// <summary>
        /// Row height: a row takes the points lying less than acc above the running reference ly1.
        /// </summary>
        private double acc;

        public override PointSortPosition SortPosition()
        {
            return PointSortPosition.Centroid;
        }

        public PointSortRegGrid(double acc)
        {
            this.acc = acc;
        }

        public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos)
        {
            LinkedList<Point2d> all = new LinkedList<Point2d>(points);
            // Fewer than two points return the same list unchanged.
            if (all.Count < 2)
                return points;

            Extents2d ext = new Extents2d();
            foreach (Point2d p in points)
                ext.Append(p);

            startpos = ext.BottomLeft;

            // The caller's list is sorted by y in place and then emptied from the front as rows
            // are cut off.
            points.Sort(delegate (Point2d a, Point2d b) { return a.y.CompareTo(b.y); });

            List<Point2d> res = [];
            double ly1 = ext.Bottom;
            bool rev = false;
            while (points.Count > 0)
            {
                List<Point2d> l = [];

                // Example with acc 1 and ys 0, 0.8, 2.5, 3.1: the first row takes 0 and 0.8, and
                // ly1 becomes 0.8, then 1.8. The second row takes only 2.5, which is below 2.8,
                // and ly1 becomes 3.5. The last row takes 3.1.
                while (points.Count > 0 && points[0].y < ly1 + acc)
                {
                    l.Add(points[0]);
                    points.RemoveAt(0);
                }
                if (l.Count > 0)
                {
                    // Moving the reference to the row's highest y, and then adding acc below,
                    // means the next row accepts points less than 2 * acc above that y.
                    ly1 = l[l.Count - 1].y;
                    l.Sort(delegate (Point2d a, Point2d b) { return a.x.CompareTo(b.x); });

                    // The first row runs in ascending x, the next in descending x, and so on; rev
                    // flips only when a row received points.
                    if (rev)
                        l.Reverse();

                    rev = !rev;

                    res.AddRange(l);
                }
                // Also runs after an empty band, so a gap in y is crossed in steps of acc until
                // the next point falls in range.
                ly1 += acc;
            }
            return res;
        }
    }
    /// <summary>
    /// Simple direct sorting to sequence of created
    /// </summary>
    public class PointSortCreated : PointSort
    {
        public override PointSortPosition SortPosition()
        {
            return PointSortPosition.Leadin;
        }

        public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos)
        {
            // Keeps the order in which the points were given and returns the same list instance.
            return points;
        }
    }
    /// <summary>
    /// Simple direct sorting to sequence of created
    /// </summary>
    public class PointSortManual: PointSort
    {
        public override PointSortPosition SortPosition()
        {
            return PointSortPosition.Leadin;
        }

        public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos)
        {
            // Returns the caller's list untouched, in its given order.
            return points;
        }
    }
    // PointSortZigZag ██████████████████████████████████
    public class PointSortZigZag : PointSort
    {
        /// <summary>
        /// The corner the path starts from; GetConfigMatrix turns it into a transform that brings
        /// that corner to the lower left.
        /// </summary>
        public SheetCorner startcorner;
        /// <summary>
        /// When set, AlphaSort hands the work to PointSortRegGrid with regacc as the row height
        /// instead of searching for a row count.
        /// </summary>
        private bool regulargrid;

        public override PointSortPosition SortPosition()
        {
            return PointSortPosition.Centroid;
        }

        /// <summary>
        /// zigzag picks AlphaSort.ZigZag, which reverses every second row, over RowByRow, which
        /// runs every row in ascending x. When horizontal is false, the transform turns columns
        /// into rows.
        /// </summary>
        private bool zigzag = true;
        private bool horizontal = true;

        private double regacc = 3;
        public PointSortZigZag(bool zigzag, bool horizontal, SheetCorner startcorner, bool regulargrid, double regacc)
        {
            this.zigzag = zigzag;
            this.horizontal = horizontal;
            this.startcorner = startcorner;
            this.regulargrid = regulargrid;
            this.regacc = regacc;
        }

        public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos)
        {
            // mc maps the configured corner and direction onto the lower-left, horizontal case
            // that AlphaSort handles; mr undoes it.
            Matrix2d mc = GetConfigMatrix();
            Matrix2d mr = mc.Inverse;

            if (points.Count < 2)
                return points;

            // Points are transformed in place, so they stay in the working frame only while
            // AlphaSort runs and are mapped back with mr before returning.
            foreach (Point2d p in points)
                p.Transform(mc);

            // A copy of startpos is mapped into the same frame so that AlphaSort can price the
            // approach to the first point; endpos is not used.
            Point2d lastpos = new Point2d(startpos);
            lastpos.Transform(mc);

            if (zigzag)
                points = PointSortZigZag.AlphaSort.ZigZag(points, lastpos, regulargrid, regacc);
            else
                points = PointSortZigZag.AlphaSort.RowByRow(points, lastpos, regulargrid, regacc);

            lastpos.Transform(mr);

            // The sorted list holds the points transformed above, so mapping each with mr restores
            // the caller's coordinates.
            foreach (Point2d p in points)
                p.Transform(mr);
            return points;
        }

        private Matrix2d GetConfigMatrix()
        {
            Matrix2d m = new Matrix2d();
            // Mirroring about the line through the origin and (0,1) negates x, so the right edge
            // becomes the left. Mirroring through (1,0) negates y, and a half turn negates both.
            // LowerLeft with horizontal rows keeps the default-constructed matrix, and any corner
            // not tested here is handled by the final branch.
            if (startcorner == SheetCorner.LowerLeft)
            {
                if (!horizontal)
                    m = Matrix2d.CreateRotation(Math.PI / 2.0) * Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(0.0, 1.0));
            }

            else if (startcorner == SheetCorner.LowerRight)
            {
                if (!horizontal)
                    m = Matrix2d.CreateRotation(-Math.PI / 2.0);
                else
                    m = Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(0.0, 1.0));
            }
            else if (startcorner == SheetCorner.UpperRight)
            {
                if (!horizontal)
                    m = Matrix2d.CreateRotation(Math.PI / 2.0) * Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0.0));
                else
                    m = Matrix2d.CreateRotation(Math.PI);
            }
            else
            {
                if (!horizontal)
                    m = Matrix2d.CreateRotation(Math.PI / 2.0);
                else
                    m = Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0.0));
            }

            return m;
        }

        internal class AlphaSort
        {
            /// <summary>
            /// When true, the final output reverses every second non-empty row, giving a zigzag;
            /// when false, all rows run in ascending x.
            /// </summary>
            private bool DoClosestSearch = true;

            public static List<Point2d> ZigZag(List<Point2d> points, Point2d lastpos, bool reggrid, double regacc)
                => Sort(points, true, lastpos, reggrid, regacc);

            public static List<Point2d> RowByRow(List<Point2d> points, Point2d lastpos, bool reggrid, double regacc)
                => Sort(points, false, lastpos, reggrid, regacc);


            private static List<Point2d> Sort(List<Point2d> points, bool doclosestsearch, Point2d lastpos, bool reggrid, double regacc)
            {
                // Each call builds a new AlphaSort holding its own points and start position, so
                // sorts share no state.
                AlphaSort sorter = new AlphaSort(points, doclosestsearch, lastpos);
                return sorter.Sort(reggrid, regacc);
            }
            private Point2d lastpos;
            private List<Point2d> points;

            private AlphaSort(List<Point2d> points, bool doClosestSearch, Point2d lastpos)
            {
                this.lastpos = lastpos;
                this.points = points;
                this.DoClosestSearch = doClosestSearch;
            }

            // █████████████████████ SORT ██████████████████████████
            private List<Point2d> Sort(bool reggrid, double regacc = 3)
            {
                // Null or empty input gives a new empty list.
                if (EmptyInput)
                    return [];

                // The regular-grid path ignores DoClosestSearch and always alternates row
                // direction.
                if (reggrid)
                    return new PointSortRegGrid(regacc).Sort(points, lastpos, lastpos);

                return TestSortZigZag();
            }

            /// <summary>
            /// Tries every strip count from 1 to 299, cutting the y range into equal bands, and
            /// keeps the banding whose zigzag path costs least; those rows are then tuned by
            /// OptimizeRows and emitted.
            /// </summary>
            private List<Point2d> TestSortZigZag()
            {
                points.Sort(delegate (Point2d a, Point2d b) { return a.Y.CompareTo(b.Y); });

                Extents2d ext = new Extents2d();
                foreach (Point2d p in points)
                    ext.Append(p);

                ext.Offset(1);

                List<Point2d> lres;

                double len = 0, tlen;
                List<List<Point2d>> bestrows = null;
                List<List<Point2d>> trows;
                double dy = 0;
                for (int rows = 1; rows < 300; rows++)
                {
                    // Example: a height of 9 split into 3 rows gives hd 3, with bands starting at
                    // ext.Bottom, +3 and +6; each band holds the points with y in [y, y + hd).
                    double hd = ext.Height / rows;
                    bool rev = true;
                    lres = [];
                    tlen = 0;
                    trows = [];
                    for (double y = ext.Bottom; y <= ext.Top; y += hd)
                    {
                        List<Point2d> l = [];
                        foreach (Point2d p in points)
                            if (p.y >= y && p.y < y + hd)
                                l.Add(p);

                        if (l.Count > 0)
                        {
                            // lsort keeps an ascending-x copy of the band for bestrows, while l is
                            // ordered in the zigzag direction only to price this banding.
                            List<Point2d> lsort = [];
                            foreach (Point2d p in l)
                                lsort.Add(p);

                            lsort.Sort(delegate (Point2d a, Point2d b) { return a.X.CompareTo(b.X); });
                            trows.Add(lsort);

                            if (rev)
                                l.Sort(delegate (Point2d a, Point2d b) { return a.X.CompareTo(b.X); });
                            else
                                l.Sort(delegate (Point2d a, Point2d b) { return b.X.CompareTo(a.X); });

                            rev = !rev;
                            foreach (Point2d p in l)
                                lres.Add(p);
                        }
                    }
                    // The cost sums each step's length plus its vertical part again, so moves
                    // between rows weigh more than moves along a row. The jump from lastpos to the
                    // first point is added as well.
                    for (int i = 1; i < lres.Count; i++)
                    {
                        tlen += lres[i - 1].Distance(lres[i]);
                        tlen += Math.Abs(lres[i - 1].y - lres[i].y);
                    }

                    if (lastpos is not null)
                        tlen += lres[0].Distance(lastpos);

                    // A len of 0 is read as no best yet, so the first banding is always taken; a
                    // later one replaces it only with a strictly smaller cost.
                    if (len == 0 || tlen < len)
                    {
                        bestrows = trows;
                        len = tlen;
                        // dy keeps the band height of the best banding; OptimizeRows uses half of
                        // it as its distance limit.
                        dy = hd;
                    }
                }

                // OptimizeRows changes the lists in bestrows in place and may leave some of them
                // empty.
                OptimizeRows(bestrows, dy);

                // get result

                bool rev2 = false;
                List<Point2d> l2 = [];
                for (int i = 0; i < bestrows.Count; i++)
                {
                    if (bestrows[i].Count > 0)
                    {
                        // rev2 flips only on non-empty rows, so emptied rows do not break the
                        // alternation.
                        if (rev2 && DoClosestSearch)
                            bestrows[i].Reverse();

                        rev2 = !rev2;
                        foreach (Point2d p in bestrows[i])
                            l2.Add(p);
                    }
                }
                return l2;
            }

            private void OptimizeRows(List<List<Point2d>> rows, double dy)
            {
                // Goes over adjacent rows from the bottom up. Each lower row offers points to the
                // upper one, and then the upper offers points back, so a point can move more than
                // once.
                for (int n = 1; n < rows.Count; n++)
                {
                    MergeRows(rows[n - 1], rows[n], dy);
                    MergeRows(rows[n], rows[n - 1], dy);
                }
            }

            /// <summary>
            /// Both rows must be in ascending x. A row1 point moves into row2 when it lies within
            /// dy / 2 of a row2 segment whose x span holds it and the combined path gets shorter.
            /// With two or more points, row1 always keeps its first and last points; a single-point
            /// row1 may be folded into row2 whole.
            /// </summary>
            private void MergeRows(List<Point2d> row1, List<Point2d> row2, double dy)
            {
                // Nothing can be traded when row1 is empty or row2 has no segment.
                if (row1.Count <= 0 || row2.Count < 2)
                    return;

                List<Point2d> l1 = [];
                List<Point2d> l2 = [];

                foreach (Point2d p in row1)
                    l1.Add(p);

                foreach (Point2d p in row2)
                    l2.Add(p);

                row1.Clear();
                row2.Clear();



                // c walks row1's copy, starting at 1 and stopping before the last index, so l1[c +
                // 1] below is always valid.
                int c = 1;
                row1.Add(l1[0]);
                for (int i = 1; i < l2.Count; i++)
                {
                    Point2d p1 = l2[i - 1];
                    Point2d p2 = l2[i];
                    // Each row2 point is re-added before the row1 points that fall between it and
                    // the next one, keeping row2 in x order.
                    row2.Add(p1);

                    double x1 = p1.X;
                    double x2 = p2.X;

                    for (; c < l1.Count - 1; c++)
                    {
                        Point2d pt = l1[c];

                        if (pt.X < x1)
                        {
                            row1.Add(pt);
                            continue;
                        }

                        if (pt.X >= x1 && pt.X <= x2)
                        {
                            Line2d li = new Line2d(p1, p2);
                            // Points more than half a band height from the line through p1 and p2
                            // stay in row1.
                            if (li.Distance(pt) > dy * 0.5)
                                row1.Add(pt);
                            else
                            {
                                // pi is the last point kept in row1 so far, and pj is the next
                                // row1 point.
                                Point2d pi = row1[row1.Count - 1];
                                Point2d pj = l1[c + 1];

                                double disti = p1.Distance(p2);
                                double dista1 = p1.Distance(pt);
                                double dista2 = p2.Distance(pt);
                                double dista3 = pi.Distance(pj);
                                double dista4 = pi.Distance(pt);
                                double dista5 = pj.Distance(pt);

                                // Moving pt adds dista1 + dista2 - disti to row2 and saves dista4
                                // + dista5 - dista3 in row1. Example with dy of at least 2, p1
                                // (0,0), p2 (4,0), pt (2,1), pi (0,3) and pj (4,3): 2.24 + 2.24 +
                                // 4 = 8.47 is below 4 + 2.83 + 2.83 = 9.66, so pt moves to row2.
                                if (dista1 + dista2 + dista3 < disti + dista4 + dista5)
                                    row2.Add(pt);
                                else
                                    row1.Add(pt);
                            }
                        }
                        else
                            break;
                    }

                }

                // The loop adds only the first point of each segment, so the last row2 point is
                // added here.
                row2.Add(l2[l2.Count - 1]);

                // Row1 points not yet examined, including its last point, stay in row1 in order.
                for (int i = c; i < l1.Count; i++)
                    row1.Add(l1[i]);

                // A row1 left with one point is inserted into row2 at the first segment within dy
                // / 2 of it, which leaves row1 empty.
                if (row1.Count == 1)
                {
                    for (int i = 1; i < row2.Count; i++)
                    {
                        Point2d p1 = row1[0];
                        Point2d p2 = row2[i - 1];
                        Point2d p3 = row2[i];
                        Line2d li = new Line2d(p2, p3);

                        if (li.Distance(p1) < dy * 0.5)
                        {
                            row2.Insert(i, p1);
                            row1.Clear();
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Sorts the points by y, cuts them into strips at large y gaps, and joins the strips
            /// as an x-sorted walk.
            /// </summary>
            private List<Point2d> SortInner()
            {
                SortPointsByY();
                List<List<Point2d>> strips = CutPointsIntoStrips();

                return BuildResult(strips);
            }

            private bool EmptyInput => points == null || points.Count == 0;

            private void SortPointsByY()
            {
                // OrderBy is stable, so points with equal y keep their earlier order; points is
                // replaced by a new list.
                var sorted = points.OrderBy(point => point.y);
                points = new List<Point2d>(sorted);
            }

            private static void SortStripByX(List<Point2d> strip)
            {
                strip.Sort((p1, p2) => p1.x.CompareTo(p2.x));
            }

            private List<Point2d> BuildResult(List<List<Point2d>> strips)
            {
                List<Point2d> ordered = [];
                foreach (var strip in strips)
                {
                    SortStripByX(strip);
                    // When DoClosestSearch is set, a strip is walked right to left if its right
                    // end is nearer in x to the last placed point.
                    if (DoClosestSearch && ShouldReverse(ordered, strip))
                    {
                        strip.Reverse();
                    }
                    ordered.AddRange(strip);
                }
                return ordered;
            }

            private static bool ShouldReverse(List<Point2d> ordered, List<Point2d> strip)
            {
                if (ordered.Count == 0)
                    return false;

                double lastX = ordered[ordered.Count - 1].x;
                // Only x distances are compared; y is ignored.
                double dist1 = Math.Abs(lastX - strip[0].x);
                double dist2 = Math.Abs(lastX - strip[strip.Count - 1].x);
                return dist1 > dist2;
            }

            private List<List<Point2d>> CutPointsIntoStrips()
            {
                // alpha is the root mean square of the y gaps between neighbouring sorted points,
                // and a gap above 0.75 * alpha starts a new strip. Example: the ys 0, 0.1, 2 and
                // 2.1 give alpha 1.1 and a threshold of 0.825, so the strips are {0, 0.1} and {2,
                // 2.1}.
                double alpha = ComputeAlphaFromPoints();
                List<List<Point2d>> result = [];
                for (int prevCut = 0; prevCut < points.Count;)
                {
                    // Each FindCutIx result is at least prevCut + 1, so the loop always advances
                    // and ends.
                    int cutIx = FindCutIx(prevCut, alpha);
                    List<Point2d> strip = CutOutStrip(prevCut, cutIx);
                    result.Add(strip);
                    prevCut = cutIx;
                }
                return result;
            }

            private List<Point2d> CutOutStrip(int prevCut, int cutIx)
            {
                int count = cutIx - prevCut;
                return points.GetRange(prevCut, count);
            }

            private int FindCutIx(int beginAt, double alpha)
            {
                int cutIx = beginAt + 1;
                double threshold = GetThreshold(alpha);
                for (; cutIx < points.Count; cutIx++)
                {
                    if (GetDeltaY(cutIx) > threshold)
                        break;
                }
                // Returns points.Count when no larger gap follows, so the last strip runs to the
                // end.
                return cutIx;
            }

            private double GetThreshold(double alpha)
            {
                return alpha * 0.75;
            }

            private double GetDeltaY(int cutIx)
            {
                // Requires cutIx of at least 1; FindCutIx starts one past the strip's first index.
                return points[cutIx].y - points[cutIx - 1].y;
            }

            private double ComputeAlphaFromPoints()
            {
                double result = 0;
                for (int i = 0; i < points.Count - 1; ++i)
                {
                    result += (points[i + 1].y - points[i].y) * (points[i + 1].y - points[i].y);
                }

                result /= (points.Count - 1);
                return Math.Sqrt(result);
            }

        }
    }
    // PointSortSpread ██████████████████████████████
    public class PointSortSpread : PointSort
    {
        public override PointSortPosition SortPosition()
        {
            return PointSortPosition.Leadin;
        }

        public override List<Point2d> Sort(List<Point2d> points, Point2d startpos, Point2d endpos)
        {
            // Up to two points are returned unchanged as the same list.
            if (points.Count <= 2)
                return points;

            Random rand = new Random();
            // Works on a shuffled copy; the caller's list is not changed.
            List<Point2d> sh = [.. points];
            Calc.RandomShuffle(sh, rand);

            // Each of the fifty rounds finds the closest neighbouring pair and tries to swap the
            // pair's second point elsewhere.
            for (int i = 0; i < 50; i++)
            {
                int idx = FindMinIndex(sh);
                // FindMinIndex never returns less than 1, so sh[idx - 1] is valid.
                double dist = sh[idx - 1].Distance(sh[idx]);
                Improve(sh, idx, dist);
            }
            return sh;
        }

        /// <summary>
        /// Makes up to 10 random picks of another index io and swaps res[idx] with res[io] on the
        /// first pick that passes every check. When no pick passes, the list is unchanged.
        /// </summary>
        private void Improve(List<Point2d> res, int idx, double d)
        {
            int count = res.Count;
            Random rand = new Random();
            for (int i = 0; i < 10; i++)
            {
                int io = rand.Next(res.Count);
                while (io == idx)
                {
                    io = rand.Next(res.Count);
                }
                // A pick is rejected if any distance is at most d: res[idx-1] to res[io], res[idx]
                // to res[io+1] or res[io-1], or res[idx+1] to res[io].
                if (!(res[idx - 1].Distance(res[io]) <= d))
                    if (!((io + 1 < count) && (res[idx].Distance(res[io + 1]) <= d)))
                        if (!((io - 1 >= 0) && (res[idx].Distance(res[io - 1]) <= d)))
                            if (!((idx + 1 < count) && (res[idx + 1].Distance(res[io]) <= d)))
                            {
                                Point2d tmp = res[idx];
                                res[idx] = res[io];
                                res[io] = tmp;
                                break;
                            }
            }

        }
        /// <summary>
        /// Returns the index i with the shortest step from res[i-1] to res[i]. The first such index
        /// wins on ties, and 1 is returned for a single point.
        /// </summary>
        private int FindMinIndex(List<Point2d> res)
        {
            double l = double.MaxValue;
            int minidx = 1;

            for (int i = 1; i < res.Count; i++)
            {
                double tl = res[i - 1].Distance(res[i]);
                if (tl < l)
                {
                    minidx = i;
                    l = tl;
                }
            }
            return minidx;
        }
    }
}
