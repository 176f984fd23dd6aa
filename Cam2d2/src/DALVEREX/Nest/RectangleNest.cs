/*
 * Computes placements for identical x-by-y rectangles in a w-by-h area, returned as translation
 * matrices or lower-left points. Calculate passes the case with rotation to RectangleNestNew,
 * while CalculateNoRot and PlaceRect lay out a plain grid. FindBestRect searches for the size of
 * an unrotated lower-left block that leaves the most room for rotated rectangles around it.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.Nest
{
    /// <summary>
    /// Computes fill patterns for nesting for rectangles
    /// </summary>
    public class RectangleNest
    {
        static public List<Matrix2d> Calculate(double w, double h, double x, double y)
        {
            return RectangleNestNew.Calculate(w, h, x, y);
        }

        static public List<Matrix2d> CalculateNoRot(double w, double h, double x, double y)
        {
            // Whole rows and columns only: w 100, h 50, x 30, y 20 gives 3 columns by 2 rows, six
            // translations starting at the origin.
            int rows = (int)Math.Floor(h / y);
            double width = (int)Math.Floor(w / x) * x;
            double height = rows * y;
            List<Point2d> pts = PlaceRect(Point2d.Origo, width, height, x, y);
            List<Matrix2d> res = new List<Matrix2d>();
            foreach (Point2d p in pts)
            {
                res.Add(Matrix2d.CreateTranslation(p.x, p.y));
            }
            return res;

        }

        /// <summary>
        /// Places rectangles x wide and y high in a given area
        /// </summary>
        /// <param name="ll">Lower left corner of area</param>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="x">Width of rect</param>
        /// <param name="y">Height of rect</param>
        /// <returns>Points of lower left of rects</returns>
        static public List<Point2d> PlaceRect(Point2d ll, double w, double h, double x, double y)
        {
            // Fills row by row from ll; any leftover width or height smaller than one rectangle
            // stays empty.
            List<Point2d> pts = new List<Point2d>();
            int rows = (int)Math.Floor(h / y);
            int cols = (int)Math.Floor(w / x);
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    pts.Add(new Point2d(ll.x + c * x, ll.y + r * y));
                }
            }
            return pts;
        }

        static public void FindBestRect(double w, double h, double x, double y, out double w1, out double h1)
        {
            int rows = (int)Math.Floor(h / y);
            int cols = (int)Math.Floor(w / x);
            w1 = cols * x;
            h1 = rows * y;
            double r, width;
            int best = rows * cols;
            int bestrows, bestcols;

            // Counts rotated rectangles (y wide, x high) in the strip right of the block, over the
            // full height. When none fit there, the top strip may span the whole width.
            int count1 = CountRect(y, x, w - w1, h, out bestrows, out bestcols);
            width = w1;
            if (count1 == 0)
                width = w;
            // r is the height left above the rotated stack in the right strip, or above the block
            // when that strip is empty; count3 fills it with unrotated rectangles beside the top
            // strip.
            r = (count1 == 0) ? h - h1 : h - bestrows * x;
            int count2 = CountRect(y, x, width, h - h1, out bestrows, out bestcols);
            double width2 = (count2 == 0) ? w - w1 : w - bestcols * y;
            int count3 = CountRect(x, y, width2, r, out bestrows, out bestcols);


            int maxrow = rows;
            int maxcol = cols;
            int maxc = best + count1 + count2 + count3;
            // Tries every block size down to zero rows or columns. Only a strictly larger total
            // replaces the best, so ties keep the larger block that was found first.
            for (int y1 = rows; y1 >= 0; y1--)
            {
                for (int x1 = cols; x1 >= 0; x1--)
                {
                    w1 = x1 * x;
                    h1 = y1 * y;
                    best = y1 * x1;
                    count1 = CountRect(y, x, w - w1, h, out bestrows, out bestcols);
                    width = w1;
                    if (count1 == 0)
                        width = w;
                    r = (count1 == 0) ? h - h1 : h - bestrows * x;
                    count2 = CountRect(y, x, width, h - h1, out bestrows, out bestcols);
                    width2 = (count2 == 0) ? w - w1 : w - bestcols * y;
                    count3 = CountRect(x, y, width2, r, out bestrows, out bestcols);
                    if (best + count1 + count2 + count3 > maxc)
                    {
                        maxc = best + count1 + count2 + count3;
                        maxrow = y1;
                        maxcol = x1;
                    }
                }
            }
            w1 = maxcol * x;
            h1 = maxrow * y;
        }

        public static int CountRect(double x, double y, double w, double h, out int rows, out int cols)
        {
            // Here x is the width and y the height, so callers pass (y, x) to count rotated
            // rectangles.
            rows = (int)Math.Floor(h / y);
            cols = (int)Math.Floor(w / x);
            return rows * cols;
        }
    }
}
