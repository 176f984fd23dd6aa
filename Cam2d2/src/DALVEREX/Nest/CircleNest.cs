/*
 * Computes centres for packing equal circles of a given radius into a width × height rectangle
 * that has a corner at the origin. Seven layout generators each fill a CircleResult: a square grid
 * with an extra edge row and column, several staggered-row schemes, columns placed from both
 * edges, and a tagged staggered layout refined by Compress. The public entry points run all of
 * them, can trim each to a requested quantity, and keep the one that CircleResult's comparison
 * ranks best. Calculate may swap the sides so the longer one is the width, and maps only the
 * chosen points back. CalculateFromLISP always swaps, and maps every pattern before trimming and
 * ranking by width.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    public class CircleNest
    {
        /// <summary>
        /// Tolerance added to the width and height bounds, so a circle whose edge lands on the
        /// boundary up to rounding still counts as fitting; Pattern3B uses its own tighter local
        /// value.
        /// </summary>
        static double acc = 0.000001;
        /// <summary>
        /// A candidate layout: the circle centres plus their bounding extents. CompareTo ranks more
        /// circles first and, at equal count, the smaller extents area first; a negative result
        /// means this result is better than the argument.
        /// </summary>
        internal class CircleResult : IComparable
        {
            public List<Point2d> pnts = new List<Point2d>();
            /// <summary>
            /// Add keeps it in step with pnts and Recalc rebuilds it; it covers the appended
            /// centres, not the circle outlines.
            /// </summary>
            public Extents2d box = new Extents2d();
            public void Add(double x, double y) { Add(new Point2d(x, y)); }

            public void Add(Point2d pt)
            {
                pnts.Add(pt);
                box.Append(pt);
            }
            public void Sort()
            {
                pnts.Sort();
            }
            public void SortLeftToRight()
            {
                pnts.Sort((a, b) => { return a.CompareToX(b); });
            }
            /// <summary>
            /// Applies m to every centre, then rebuilds box, because the old extents no longer
            /// match the moved points.
            /// </summary>
            public void Transform(Matrix2d m)
            {
                foreach (Point2d p in pnts)
                {
                    p.Transform(m);
                }
                Recalc();
            }
            public void Recalc()
            {
                box = new Extents2d();
                foreach (Point2d p in pnts)
                {
                    box.Append(p);
                }
            }
            /// <summary>
            /// A null or non-CircleResult argument yields -1, so any result beats an empty best
            /// slot. Example: 20 points against 18 gives -1 whatever the areas; 20 against 20 with
            /// areas 80 and 90 gives a negative area comparison. Equal area gives 0, which the
            /// callers do not count as better, so the earlier pattern keeps a tie.
            /// </summary>
            public int CompareTo(object obj)
            {
                CircleResult res = obj as CircleResult;
                if (res == null)
                    return -1;
                if (pnts.Count > res.pnts.Count)
                    return -1;
                if (pnts.Count < res.pnts.Count)
                    return 1;
                return box.Area.CompareTo(res.box.Area);
            }

            /// <summary>
            /// Same ranking as CompareTo, except that ties on count are broken by the smaller
            /// extents width instead of the area.
            /// </summary>
            public int CompareToWidth(object obj)
            {
                CircleResult res = obj as CircleResult;
                if (res == null)
                    return -1;
                if (pnts.Count > res.pnts.Count)
                    return -1;
                if (pnts.Count < res.pnts.Count)
                    return 1;
                return box.Width.CompareTo(res.box.Width);
            }
        }

        /// <summary>
        /// Unlike Calculate, this always swaps width and height and transforms all seven patterns
        /// before trimming. FixQuantityWidth's sort and the width ranking therefore work on
        /// transformed points, and the chosen points are returned already transformed.
        /// </summary>
        public static List<Point2d> CalculateFromLISP(double width, double height, double radius, int qty)
        {
            Matrix2d m = new Matrix2d();
            Calc.Swap(ref width, ref height);
            // Matrix that carries the swapped-axis layout back to the caller's frame: a mirroring
            // about the line through (0,0) and (1,0), combined with a -π/2 rotation.
            m = Matrix2d.CreateRotation(-Math.PI / 2) * Matrix2d.CreateMirroring(new Point2d(), new Point2d(1.0, 0.0));

            // results
            CircleResult best = null;
            CircleResult pattern1 = Pattern1(width, height, radius);
            CircleResult pattern2 = Pattern2(width, height, radius);
            CircleResult pattern3 = Pattern3(width, height, radius);
            CircleResult pattern3B = Pattern3B(width, height, radius);
            CircleResult pattern4 = Pattern4(width, height, radius);
            CircleResult pattern5 = Pattern5(width, height, radius);
            CircleResult pattern6 = Pattern6(width, height, radius);
            pattern1.Transform(m);
            pattern2.Transform(m);
            pattern3.Transform(m);
            pattern3B.Transform(m);
            pattern4.Transform(m);
            pattern5.Transform(m);
            pattern6.Transform(m);

            //Если задано кол-во.
            if (qty > 0)
                FixQuantityWidth(qty, pattern1, pattern2, pattern3, pattern3B, pattern4, pattern5, pattern6);

            // Ищем лучший вариант.
            if (pattern1.CompareToWidth(best) < 0)
                best = pattern1;
            // A pattern replaces best only when it is strictly better. Pattern1 is taken first
            // because it beats null; each later pattern must have more points, or the same count
            // and a narrower box.
            if (pattern2.CompareToWidth(best) < 0)
                best = pattern2;
            if (pattern3.CompareToWidth(best) < 0)
                best = pattern3;
            if (pattern3B.CompareToWidth(best) < 0)
                best = pattern3B;
            if (pattern4.CompareToWidth(best) < 0)
                best = pattern4;
            if (pattern5.CompareToWidth(best) < 0)
                best = pattern5;
            if (pattern6.CompareToWidth(best) < 0)
                best = pattern6;

            if (best == null)
                return new List<Point2d>();
            return best.pnts;
        }

        /// <summary>
        /// When autodir is set and the rectangle is taller than wide, the sides are swapped so the
        /// patterns lay their rows along the longer side, and m maps the winner back. Patterns are
        /// built, trimmed and ranked in the swapped frame, so FixQuantity's sort order is taken in
        /// that frame too.
        /// </summary>
        public static List<Point2d> Calculate(double width, double height, double radius, int qty, bool autodir = true)
        {
            // Left as constructed when no swap happens; the final loop applies it to best either
            // way.
            Matrix2d m = new Matrix2d();
            if (autodir && width < height)
            {
                Calc.Swap(ref width, ref height);
                m = Matrix2d.CreateRotation(-Math.PI / 2) * Matrix2d.CreateMirroring(new Point2d(), new Point2d(1.0, 0.0));
            }

            // results
            CircleResult best = null;
            CircleResult pattern1 = Pattern1(width, height, radius);
            CircleResult pattern2 = Pattern2(width, height, radius);
            CircleResult pattern3 = Pattern3(width, height, radius);
            CircleResult pattern3B = Pattern3B(width, height, radius);
            CircleResult pattern4 = Pattern4(width, height, radius);
            CircleResult pattern5 = Pattern5(width, height, radius);
            CircleResult pattern6 = Pattern6(width, height, radius);

            //Если задано кол-во.
            if (qty > 0)
                FixQuantity(qty, pattern1, pattern2, pattern3, pattern3B, pattern4, pattern5, pattern6);

            // Ищем лучший вариант.
            if (pattern1.CompareTo(best) < 0)
                best = pattern1;
            if (pattern2.CompareTo(best) < 0)
                best = pattern2;
            if (pattern3.CompareTo(best) < 0)
                best = pattern3;
            if (pattern3B.CompareTo(best) < 0)
                best = pattern3B;
            if (pattern4.CompareTo(best) < 0)
                best = pattern4;
            if (pattern5.CompareTo(best) < 0)
                best = pattern5;
            if (pattern6.CompareTo(best) < 0)
                best = pattern6;

            if (best == null)
                return new List<Point2d>();
            // Only the winning result is transformed, and only after ranking; its box is not
            // recalculated here.
            foreach (Point2d p in best.pnts)
                p.Transform(m);
            return best.pnts;
        }

        public static List<Point2d> CalculateTest(double width, double height, double radius, int qty)
        {
	        // Runs only Pattern3B on the given sides, with no swap, no quantity trimming and no
	        // ranking; qty is not read.
	        CircleResult r = Pattern3B(width, height, radius);
	        if (r == null)
		        return new List<Point2d>();
	        return r.pnts;
        }

        /// <summary>
        /// Trims every pattern that holds more than qty centres: it sorts by Point2d's own
        /// ordering, keeps the first qty and rebuilds box so that CompareTo sees the trimmed
        /// extents. Example: 23 points with qty 10 gives RemoveRange(10, 13). Patterns with qty or
        /// fewer points are left as they are, so they can still lose to a pattern that reaches qty.
        /// </summary>
        static void FixQuantity(int qty, CircleResult r1, CircleResult r2, CircleResult r3, CircleResult r3b, CircleResult r4, CircleResult r5, CircleResult r6)
        {
            if (r1.pnts.Count > qty)
            {
                r1.Sort();
                r1.pnts.RemoveRange(qty, r1.pnts.Count - qty);
                r1.Recalc();
            }
            if (r2.pnts.Count > qty)
            {
                r2.Sort();
                r2.pnts.RemoveRange(qty, r2.pnts.Count - qty);
                r2.Recalc();
            }
            if (r3.pnts.Count > qty)
            {
                r3.Sort();
                r3.pnts.RemoveRange(qty, r3.pnts.Count - qty);
                r3.Recalc();
            }
            if (r3b.pnts.Count > qty)
            {
                r3b.Sort();
                r3b.pnts.RemoveRange(qty, r3b.pnts.Count - qty);
                r3b.Recalc();
            }
            if (r4.pnts.Count > qty)
            {
                r4.Sort();
                r4.pnts.RemoveRange(qty, r4.pnts.Count - qty);
                r4.Recalc();
            }
            if (r5.pnts.Count > qty)
            {
                r5.Sort();
                r5.pnts.RemoveRange(qty, r5.pnts.Count - qty);
                r5.Recalc();
            }
            if (r6.pnts.Count > qty)
            {
                r6.Sort();
                r6.pnts.RemoveRange(qty, r6.pnts.Count - qty);
                r6.Recalc();
            }
        }
        /// <summary>
        /// Same trimming as FixQuantity, but the points are ordered with Point2d.CompareToX before
        /// the first qty are kept, to match the width-based ranking in CalculateFromLISP.
        /// </summary>
        static void FixQuantityWidth(int qty, CircleResult r1, CircleResult r2, CircleResult r3, CircleResult r3b, CircleResult r4, CircleResult r5, CircleResult r6)
        {
            if (r1.pnts.Count > qty)
            {
                r1.SortLeftToRight();
                r1.pnts.RemoveRange(qty, r1.pnts.Count - qty);
                r1.Recalc();
            }
            if (r2.pnts.Count > qty)
            {
                r2.SortLeftToRight();
                r2.pnts.RemoveRange(qty, r2.pnts.Count - qty);
                r2.Recalc();
            }
            if (r3.pnts.Count > qty)
            {
                r3.SortLeftToRight();
                r3.pnts.RemoveRange(qty, r3.pnts.Count - qty);
                r3.Recalc();
            }
            if (r3b.pnts.Count > qty)
            {
                r3b.SortLeftToRight();
                r3b.pnts.RemoveRange(qty, r3b.pnts.Count - qty);
                r3b.Recalc();
            }
            if (r4.pnts.Count > qty)
            {
                r4.SortLeftToRight();
                r4.pnts.RemoveRange(qty, r4.pnts.Count - qty);
                r4.Recalc();
            }
            if (r5.pnts.Count > qty)
            {
                r5.SortLeftToRight();
                r5.pnts.RemoveRange(qty, r5.pnts.Count - qty);
                r5.Recalc();
            }
            if (r6.pnts.Count > qty)
            {
                r6.SortLeftToRight();
                r6.pnts.RemoveRange(qty, r6.pnts.Count - qty);
                r6.Recalc();
            }
        }

        /// <summary>
        /// Builds a square grid of startX × startY circles that touch edge to edge, then adds an
        /// extra column at the right and an extra row at the top, each set into the grid's notches.
        /// Returns an empty result when not even one diameter fits along either side.
        /// </summary>
        static CircleResult Pattern1(double width, double height, double radius)
        {
            CircleResult res = new CircleResult();

            double diameter = radius * 2.0;
            int startX = (int)(width / diameter);
            int startY = (int)(height / diameter);
            if (startX <= 0 || startY <= 0)
                return res;

            for (int ix = 0; ix < startX; ix++)
            {
                for (int iy = 0; iy < startY; iy++)
                {
                    res.Add(radius + diameter * ix, radius + diameter * iy);
                }
            }

            // The extra column sits r·tan(π/3) = r√3 right of the last grid column, at y = 2r, 4r,
            // … between the grid rows, so each extra centre is exactly 2r from its two neighbours.
            // Example: r 1, width 11.8, height 6 gives startX 5 and sX = 9 + 1.732 = 10.732; since
            // 11.732 ≤ 11.8, centres (10.732, 2) and (10.732, 4) are added, and y = 6 fails
            // because 7 > 6.
            double sX = radius + diameter * (startX - 1) + (radius * Math.Tan(Math.PI / 3.0));
            double sY1 = diameter;
            if (sX + radius <= width)
            {
                while (sY1 + radius <= height)
                {
                    res.Add(sX, sY1);
                    sY1 += diameter;
                }
            }
            // The extra row does the same above the top grid row, at x = 2r, 4r, … for startX − 1
            // positions between the grid columns.
            double sY2 = radius + diameter * (startY - 1) + (radius * Math.Tan(Math.PI / 3.0));
            double sX2 = diameter;
            if (sY2 + radius <= height)
            {
                for (int ix = 0; ix < startX - 1; ix++)
                {
                    res.Add(sX2, sY2);
                    sX2 += diameter;
                }
            }

            return res;
        }

        // Паттерн 2.
        static CircleResult Pattern2(double width, double height, double radius)
        {
            // Lays out staggered rows: full rows start at x = r, and offset rows are shifted by
            // half a pitch and hold one circle less. The loop below searches for the horizontal
            // pitch that gives the largest estimated total, then lays the rows out with that
            // pitch.
            CircleResult res = new CircleResult();
            double radius2 = radius * 2;
            int startX = (int)(width / radius2);
            if (startX <= 0 || height < radius2)
                return res;

            double sx = -1, sy = -1, liney = -1;
            int bestCount = 0;

            // ix is the number of circles spread evenly from r to width − r, tried from the most
            // that fit down to 2. Example: r 1, width 10, height 10, ix 5 gives pitch 2, q1 5, q2
            // 4, helth √3 ≈ 1.732, sy1 ≈ 3.464, q3 3 and q4 2, so RCount = 5·3 + 4·2 = 23.
            for (int ix = startX; ix > 1; ix--)
            {
                double line1_len = (width - radius2) / (ix - 1);
                // The pitch only grows as ix falls, so once it reaches two diameters, where a
                // whole circle would fit between neighbours, no smaller ix is tried.
                if (line1_len >= radius2 * 2 - acc)
                    break;

                double line2_len = radius + radius;
                double line3_len = line1_len;
                int q1 = (int)((width - line2_len) / line3_len) + 1;
                int q2 = q1 - 1;

                // helth is the vertical offset at which an offset-row circle, half a pitch across,
                // touches its two neighbours 2r away; if that offset is under r, the row-pair
                // pitch falls back to 2r.
                double helth = Math.Sqrt(line2_len * line2_len - line3_len / 2 * (line3_len / 2));
                double sy1 = helth < radius ? line2_len : 2 * helth;
                int q3 = (int)((height + sy1 - line2_len) / sy1);
                int q4 = (int)((height - helth + sy1 - line2_len) / sy1);

                int RCount = q1 * q3 + q2 * q4;
                if (RCount > bestCount)
                {
                    bestCount = RCount;
                    liney = helth;
                    sx = line3_len;
                    sy = sy1;
                }
            }

            // sx stays −1 when no ix gave a positive count, and the result is then returned empty.
            if (sx < 0)
                return res;

            // Each pass places one full row, then an offset row helth higher if it still fits,
            // then moves on by the rest of the pair pitch sy.
            double y = radius;
            while (y + radius < height)
            {
                double x = radius;
                while (x + radius < width + acc)
                {
                    res.Add(x, y);
                    x += sx;
                }
                y += liney;
                x = radius + sx / 2;
                if (y + radius < height + acc)
                {
                    while (x + radius < width + acc)
                    {
                        res.Add(x, y);
                        x += sx;
                    }
                }
                y += sy - liney;
            }

            return res;
        }

        // Паттерн 3.
        static CircleResult Pattern3(double width, double height, double radius)
        {
            // Hexagonal packing of touching circles: rows have a 2r pitch, and alternate rows are
            // shifted by r and spaced helth = r√3 apart. Near the top, a last offset row that
            // would hold fewer circles is replaced by a full unshifted row 2r above the previous
            // full row, when that row fits and no further shifted pair would.
            CircleResult res = new CircleResult();

            double r2 = radius + radius;
            double helth = Math.Sqrt(r2 * r2 - radius * radius);

            double y = radius;
            while (y + radius < height)
            {
                // Проход 1.
                double x = radius;
                int q = 0;
                while (x + radius < width + acc)
                {
                    res.Add(x, y);
                    x += r2;
                    q++;
                }
                y += helth;

                x = r2;
                if (y + radius < height + acc)
                {
                    // Проход 2.
                    int q2 = 0;
                    while (x + radius < width + acc)
                    {
                        q2++;
                        x += r2;
                    }

                    x = r2;
                    // Example: r 1, width 10, height 4.5. The row at y 1 holds 5 (q) and the
                    // offset row at y 2.732 would hold 4 (q2). Since 1 + 2 + 1 = 4 < 4.5 and 2.732
                    // + 1.732 + 1 ≥ 4.5, a full row of 5 goes at y 3 instead, giving 10 circles
                    // rather than 9.
                    if (q2 < q && y - helth + r2 + radius < height + acc && y + helth + radius >= height)
                    {
                        x = radius;
                        y = y - helth + r2;
                    }

                    while (x + radius < width + acc)
                    {
                        res.Add(x, y);
                        x += r2;
                    }
                }
                y += helth;
            }

            return res;
        }

        // Паттерн 4.
        static CircleResult Pattern4(double width, double height, double radius)
        {
            // Full rows run at a 2r pitch, with offset rows starting at sx + r. sx is the width
            // left over after a full row, capped at r, so the offset row still holds every circle
            // that fits before the right edge.
            CircleResult res = new CircleResult();

            double r = radius;
            double r2 = r + r;
            int startX = (int)((width - r2) / r2) + 1;
            double sx = Math.Min(r, width - startX * r2);
            // helth is the vertical step at which an offset circle, sx to the right of a full-row
            // centre, touches it. Example: r 1, width 10.5 gives startX 5, sx = min(1, 0.5) = 0.5
            // and helth = √3.75 ≈ 1.936, and the offset row runs x = 1.5 … 9.5, five circles.
            double helth = Math.Sqrt(r2 * r2 - sx * sx);
            double sy = helth < r ? r2 : 2 * helth;

            double y = radius;
            while (y + radius < height)
            {
                double x = radius;
                while (x + radius < width + acc)
                {
                    res.Add(x, y);
                    x += r2;
                }
                y += helth;
                x = sx + r2 / 2;
                // x > radius requires sx > 0, so with no leftover width the offset row is left
                // out.
                if (y + radius < height + acc && x > radius)
                {
                    while (x + radius < width + acc)
                    {
                        res.Add(x, y);
                        x += r2;
                    }
                }
                y += sy - helth;
            }

            return res;
        }

        // Паттерн 5.
        static CircleResult Pattern5(double width, double height, double radius)
        {
            // Places columns and rows alternately from the far and the near edge and fills their
            // crossings. It then threads extra lines of circles through the gap between the two
            // innermost columns and between the two innermost rows.
            CircleResult res = new CircleResult();
            List<double> ys = new List<double>();
            List<double> xs = new List<double>();

            double rad2 = radius * 2;

            double first_x = radius;
            double last_x = width - radius;
            int last_t = 0;
            // The alternation starts at the right edge. Example: r 1, width 10 adds 9, 1, 7 and 3,
            // then stops when first_x and last_x meet at 5, so the last two entries (7 and 3) are
            // the innermost pair, with a gap of 4 between them.
            while (last_x - first_x > 0)
            {
                if (last_t % 2 == 1)
                {
                    xs.Add(first_x);
                    first_x += rad2;
                }
                else
                {
                    xs.Add(last_x);
                    last_x -= rad2;
                }
                last_t++;
            }
            double first_y = radius;
            double last_y = height - radius;
            last_t = 0;
            while (last_y - first_y > 0)
            {
                if (last_t % 2 == 1)
                {
                    ys.Add(first_y);
                    first_y += rad2;
                }
                else
                {
                    ys.Add(last_y);
                    last_y -= rad2;
                }
                last_t++;
            }

            // With fewer than two columns or rows there is no inner pair to measure, and the
            // result is returned empty.
            if (ys.Count < 2 || xs.Count < 2)
                return res;

            for (int ix = 0; ix < xs.Count; ix++)
            {
                for (int iy = 0; iy < ys.Count; iy++)
                {
                    res.Add(xs[ix], ys[iy]);
                }
            }

            // helth1 and helth2 are half the inner column gap and half the inner row gap.
            // line1_helth is how far from an inner column a centre at mid-height between the inner
            // rows must sit to touch both of that column's inner circles; line2_helth is the same
            // for rows.
            double helth1 = Math.Abs(xs[xs.Count - 1] - xs[xs.Count - 2]) * 0.5;
            double helth2 = Math.Abs(ys[ys.Count - 1] - ys[ys.Count - 2]) * 0.5;
            double line1_helth = Math.Sqrt(rad2 * rad2 - helth2 * helth2);
            double line2_helth = Math.Sqrt(rad2 * rad2 - helth1 * helth1);

            double x1 = Math.Max(xs[xs.Count - 1], xs[xs.Count - 2]) - line1_helth;
            double y1 = (ys[ys.Count - 1] + ys[ys.Count - 2]) / 2;
            double xx = (xs[xs.Count - 1] + xs[xs.Count - 2]) / 2;
            double yy = Math.Max(ys[ys.Count - 1], ys[ys.Count - 2]) - line2_helth;
            double x2 = Math.Min(xs[xs.Count - 1], xs[xs.Count - 2]) + line1_helth;
            double y2 = (ys[ys.Count - 1] + ys[ys.Count - 2]) / 2;
            double xx2 = (xs[xs.Count - 1] + xs[xs.Count - 2]) / 2;
            double yy2 = Math.Min(ys[ys.Count - 1], ys[ys.Count - 2]) + line2_helth;

            // The start of the horizontal gap line and the start of the vertical one must not
            // overlap; if they do, only the grid is returned. Example: r 1, 10 × 10 gives gaps of
            // 4, so line1_helth is 0 and (7, 5) and (5, 7) are 2.83 apart. Eight circles are added
            // at (7, 5), (9, 5), (5, 7), (5, 9), (3, 5), (1, 5), (5, 3) and (5, 1).
            if (new Point2d(x1, y1).Distance(new Point2d(xx, yy)) < rad2)
                return res;

            // The four loops walk outward from the gap toward the right, top, left and bottom
            // edges in 2r steps, until a circle would cross the edge.
            while (x1 + radius <= width)
            {
                res.Add(x1, y1);
                x1 += rad2;
            }
            while (yy + radius <= height)
            {
                res.Add(xx, yy);
                yy += rad2;
            }
            while (x2 - radius >= 0)
            {
                res.Add(x2, y2);
                x2 -= rad2;
            }
            while (yy2 - radius >= 0)
            {
                res.Add(xx2, yy2);
                yy2 -= rad2;
            }
            return res;
        }

        // Паттерн 6.
        static CircleResult Pattern6(double width, double height, double radius)
        {
            // Alternating rows: one row starts from the left edge and the next from the right
            // edge, both at pitch 2d, with d chosen so that the right-hand row falls in the middle
            // of the left-hand row's gaps.
            CircleResult res = new CircleResult();
            double diameter = radius * 2;
            int xCount = (int)(width / diameter);
            double bestD = 1;
            double bestH1 = 1;
            int count;
            int bestCount = -1;
            // Each xCount gives d = (width − 2r) / (2·xCount − 1), so width − r = r + odd·d and
            // the rows interleave. A candidate is skipped when d < r, or when the touching row
            // step h1 = √(4r² − d²) does not exist or is below r. Example: r 1, 10 × 10, xCount 4
            // gives d 1.143, h1 1.641 and count 4·4 = 16; xCount 3 gives d 1.6, h1 1.2 and count
            // 3·6 = 18, which wins.
            for (; xCount >= 1; xCount--)
            {
                double d = (width - diameter) / (xCount * 2 - 1);
                if (d < radius)
                    continue;

                double tmp = diameter * diameter - d * d;
                if (tmp <= 0.000000000001)
                    continue;

                double h1 = Math.Sqrt(tmp);
                if (h1 < radius)
                    continue;

                count = xCount * (int)((height - diameter) / h1);
                if (count > bestCount)
                {
                    bestCount = count;
                    bestD = d;
                    bestH1 = h1;
                }
            }
            // bestCount stays −1 only if every xCount was skipped, and the result is then empty.
            if (bestCount < 0)
                return res;
            double d2 = bestD;
            double h2 = bestH1;
            double y = radius;
            while (y + radius < height)
            {
                double x = (double)radius;
                while (x + radius < width + acc)
                {
                    res.Add(x, y);
                    x += d2 * 2;
                }
                y += h2;
                // The second row runs right to left from width − r, so it ends flush with the
                // right edge. Example with d 1.6: the left row is x 1, 4.2, 7.4 and the right row
                // is x 9, 5.8, 2.6.
                x = width - radius;
                if (y + radius < height + acc)
                {
                    while (x - radius >= 0)
                    {
                        res.Add(x, y);
                        x -= d2 * 2;
                    }
                }
                y += h2;
            }
            return res;
        }

        /// <summary>
        /// Returns true when a circle of the given radius at pt overlaps none of the circles in
        /// res. The radius is shrunk by 1e-9 so that circles which only touch, up to rounding, are
        /// still accepted. The vertical-distance test rejects far circles before the
        /// squared-distance test runs.
        /// </summary>
        static bool IsValid(Point2d pt, double radius, List<Circle2d> res)
        {
            radius -= 0.000000001;

            foreach (Circle2d c in res)
            {
                double d = Math.Abs(c.Center.y - pt.y);
                if (d < radius + radius && pt.SquaredDistance(c.Center) < (c.Radius + radius) * (c.Radius + radius))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the points where the circle (cx, cy, r) crosses the vertical line x = xmax,
        /// upper point first; a line at r or more from the centre gives an empty list. Example:
        /// centre (8, 3), r 2, xmax 9 gives dx 1 and d √3, so the points are (9, 4.732) and (9,
        /// 1.268).
        /// </summary>
        static List<Point2d> IntersectCircleRight(double cx, double cy, double r, double xmax)
        {
            List<Point2d> pts = new List<Point2d>();
            double dx;
            double r2 = r * r;
            dx = Math.Abs(xmax - cx);
            if (r > dx)
            {
                double d = Math.Sqrt(r2 - dx * dx);
                pts.Add(new Point2d(xmax, cy + d));
                pts.Add(new Point2d(xmax, cy - d));
            }
            return pts;
        }

        /// <summary>
        /// Returns the upper crossing only, without the range check of IntersectCircleRight.
        /// Compress calls it with a centre already on the line, so dx is 0 and the result is the
        /// point r straight above the centre.
        /// </summary>
        static Point2d IntersectCircleRight2(double cx, double cy, double r, double xmax)
        {
            double r2 = r * r;
            double dx = Math.Abs(xmax - cx);
            double d = Math.Sqrt(r2 - dx * dx);
            return new Point2d(xmax, cy + d);
        }

        // Паттерн 3B.
        static CircleResult Pattern3B(double width, double height, double radius)
        {
            // Builds the Pattern3 layout row by row, keeping each row as its own list and tagging
            // points for Compress. Tag 7 marks ordinary centres, and 1 marks an exit point one
            // pitch past a row's end when that position is still inside the width. Tag 2 marks the
            // last entry of every other row between the first and last rows with an exit point,
            // and 5 marks the last tag-7 centre of each row.
            double r2 = radius + radius;
            double helth = Math.Sqrt(r2 * r2 - radius * radius);
            // Hides the class field acc, so this method bounds with 1e-9 rather than 1e-6.
            double acc = 0.000000001;
            List<List<Point2d>> res = new List<List<Point2d>>();

            double y = radius;
            double x;
            // Indices into res of the first and last rows that received an exit point; they stay
            // −1 when none did, and the pre-exit loop below then does nothing.
            int start_line = -1, last_line = -1;
            while (y + radius < height)
            {
                List<Point2d> tmp = new List<Point2d>();
                List<Point2d> tmp2 = new List<Point2d>();

                // Проход 1.
                x = radius;
                int q = 0;
                while (x + radius < width + acc)
                {
                    Point2d pt = new Point2d(x, y);
                    pt.Tag = 7;
                    tmp.Add(pt);
                    x += r2;
                    q++;
                }
                res.Add(tmp);
                // After the loop, x is one pitch past the last centre; the exit point is added
                // only when that x still lies before the width, even though a whole circle there
                // would not fit.
                if (x < width + acc)
                {
                    // Добавим точку выхода.
                    Point2d pt = new Point2d(x, y);
                    pt.Tag = 1;  // выход точка
                    tmp.Add(pt);
                    if (start_line < 0)
                        start_line = res.Count - 1;
                    last_line = res.Count - 1;
                }

                y += helth;

                x = r2;
                if (y + radius < height + acc)
                {
                    // Проход 2.
                    int q2 = 0;
                    while (x + radius < width + acc)
                    {
                        q2++;
                        x += r2;
                    }

                    x = r2;
                    // Same top-row swap as in Pattern3.
                    if (q2 < q && y - helth + r2 + radius < height + acc && y + helth + radius >= height)
                    {
                        x = radius;
                        y = y - helth + r2;
                    }

                    while (x + radius < width + acc)
                    {
                        Point2d pt = new Point2d(x, y);
                        pt.Tag = 7;
                        tmp2.Add(pt);
                        x += r2;
                    }
                    res.Add(tmp2);
                    if (x < width + acc)
                    {
                        // Добавим точку выхода.
                        Point2d pt = new Point2d(x, y);
                        pt.Tag = 1;  // выход точка
                        tmp2.Add(pt);
                        if (start_line < 0)
                            start_line = res.Count - 1;
                        last_line = res.Count - 1;
                    }
                }

                y += helth;
            }

            //Помечаем предэкзитные точки.
            for (int i = start_line + 1; i < last_line; i += 2)
            {
                // Pre-exit tags are set before the last-in-line pass, so when one lands on an
                // ordinary centre, that row's tag 5 moves to the centre before it.
                Point2d pt = res[i][res[i].Count - 1];
                pt.Tag = 2;  // предэкзит
            }

            // Последняя точка в линии.
            for (int i = 0; i < res.Count; i++)
            {
                // Scans each row from its end for the last centre still tagged 7, passing over
                // exit and pre-exit entries.
                for (int j = res[i].Count - 1; j >= 0; j--)
                {
                    Point2d pt = res[i][j];
                    if ((int)pt.Tag == 7)
                    {
                        pt.Tag = 5;  // последняя точка в линии
                        break;
                    }
                }
            }

            return Compress(res, width, height, radius);
        }

        /// <summary>
        /// Turns the tagged rows into the final result: exit and pre-exit points are dropped, the
        /// rest are kept, and last-in-line centres near the right edge become obstacles. It then
        /// fills a column along x = width − r from the bottom up, seeding candidates where that
        /// column meets the circles touching each obstacle.
        /// </summary>
        static CircleResult Compress(List<List<Point2d>> res, double width, double height, double radius)
        {
            CircleResult r = new CircleResult();
            List<Circle2d> circles = new List<Circle2d>();

            foreach (List<Point2d> tmp in res)
            {
                foreach (Point2d pt in tmp)
                {
                    if ((int)pt.Tag == 1 || (int)pt.Tag == 2)
                        continue;
                    r.Add(pt);
                    // pt.x + 3r > width means the gap from this circle's right edge to the width
                    // is under 2r, so no further circle fits in that row.
                    if ((int)pt.Tag == 5 && pt.x + radius + radius + radius > width)
                    {
                        circles.Add(new Circle2d(pt, radius));
                    }
                }
            }

            double x = width - radius;
            LinkList<Point2d> list = new LinkList<Point2d>();
            foreach (Circle2d c in circles)
            {
                // A radius of 2r gives the centres that touch the obstacle; only crossings whose
                // circle stays between r and height − r vertically are queued.
                List<Point2d> pts = IntersectCircleRight(c.Center.x, c.Center.y, c.Radius * 2, x);
                foreach (Point2d pt in pts)
                {
                    if (pt.y > height - radius || pt.y < 0 + radius)
                        continue;
                    list.AddLast(pt);
                }
            }
            // Сортировка.
            list.Sort((a, b) => a.y.CompareTo(b.y));

            // Candidates come off in ascending y. Each one that clears every circle in the list is
            // kept and becomes an obstacle itself, and the point 2r above it is queued in y order
            // so the column can keep stacking. IsValid checks only this circles list, not every
            // kept centre.
            while (list.First != null)
            {
                Point2d pt = list.First.Data;
                list.EraseFirst();
                if (!IsValid(pt, radius, circles))
                    continue;

                Circle2d c = new Circle2d(pt.x, pt.y, radius);
                r.Add(pt);
                circles.Add(c);
                Point2d pt2 = IntersectCircleRight2(c.Center.x, c.Center.y, c.Radius * 2, x);
                if (pt2.y > height - radius || pt2.y < 0 + radius)
                    continue;
                // Inserts pt2 before the first queued point with y ≥ pt2.y, or at the end, so the
                // queue stays sorted; when the queue is empty this loop does not run.
                LinkListNode<Point2d> last = list.First;
                while (last != null)
                {
                    if (last.Data.y >= pt2.y)
                    {
                        list.Insert(last, pt2);
                        break;
                    }
                    last = last.Next;
                    if (last == null)
                        list.AddLast(pt2);
                }
            }

            return r;
        }
    }
}
