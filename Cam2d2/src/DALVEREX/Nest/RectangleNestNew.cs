using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Data.Common;
using System.Windows;
using DALVEREX.DORROTRA;
using System.Linq;
using System.Collections;



namespace DALVEREX.Nest
{
    /// <summary>
    /// Calculate a nesting pattern for rectangles that fills a sheet the most.
    /// Rotation is allowed.
    /// </summary>
    public class RectangleNestNew
    {
        /// <summary>
        /// SortedSet with a query for the greatest element not above a key. The decorated comparer
        /// records the last node that compared ≥ as Contains walks the tree. Not thread-safe,
        /// because that state is shared.
        /// </summary>
        public class LowerBoundSortedSet<T> : SortedSet<T>
        {
            public LowerBoundSortedSet() : this(Comparer<T>.Default) { }
            public LowerBoundSortedSet(IComparer<T> comparer) : base(new ComparerDecorator<T>(comparer))
            {
                _comparerDecorator = (ComparerDecorator<T>)Comparer;
            }
            public T FindLowerBound(T key)
            {
                _comparerDecorator.Reset();

                Contains(key); // Use this call to set LowerBound

                return _comparerDecorator.LowerBound;
            }

            private ComparerDecorator<T> _comparerDecorator;

            private class ComparerDecorator<T1> : IComparer<T1>
            {
                private readonly IComparer<T1> _comparer;
                private bool _reset = true;

                public T1 LowerBound { get; private set; }
                public void Reset() { _reset = true; }

                public ComparerDecorator(IComparer<T1> comparer)
                {
                    _comparer = comparer;
                }

                public int Compare(T1 x, T1 y)
                {
                    var value = _comparer.Compare(x, y);

                    // On the first comparison after Reset, the root is recorded as a fallback, so
                    // a key below every element returns a node and not a default value.
                    if (_reset) { LowerBound = y; }

                    if (value >= 0)
                    {
                        LowerBound = y;
                        _reset = false;
                    }

                    return value;
                }
            }
        }

        /// <summary>
        /// Returns one placement matrix per rectangle on a w × h sheet, mixing upright and turned
        /// (90°) rectangles. NewRectPos.W/H are static, so calls must not overlap.
        /// </summary>
        public static List<Matrix2d> Calculate(double w, double h, double rx, double ry)
        {
            Extents2d sheet = new Extents2d(0, 0, w, h);

            NewRectPos.W = rx;
            NewRectPos.H = ry;

            List<NewRectPos> l = new List<NewRectPos>();

            Extents2d bb;
            // The pinwheel layout from CalcQ4 is the starting best. It may be empty.
            l = CalcQ4(sheet, out bb);

            
            
            double size = rx * ry;

            // Iterate over each row in the sheet
            for (double y = sheet.Bottom; y <= sheet.Top; y += NewRectPos.H)
            {
                // Split the sheet into a bottom and a top region at the current row
                Extents2d bottom_left = new Extents2d(sheet.Left, sheet.Bottom, sheet.Right, y);
                Extents2d top_right = new Extents2d(sheet.Left, y, sheet.Right, sheet.Top);

                // Calculate the fitting rectangle positions for the bottom region in the default orientation
                List<NewRectPos> normal_fill_bb_ll = FillRectangle2(bottom_left, false, true);

                // Skip if the bottom region plus the whole area of the top region cannot beat the current best
                if (normal_fill_bb_ll.Count * size + top_right.Area < l.Count * size)
                    continue;

                // Calculate the fitting rectangle positions for the top region in the rotated orientation and add to the bottom region positions
                normal_fill_bb_ll.AddRange(FillRectangle2(top_right, true, true));

                // Update the best solution if the number of rectangle positions is greater than the current best result
                if (normal_fill_bb_ll.Count > l.Count)
                {
                    l = normal_fill_bb_ll;
                    // Check if the total area of the sheet minus the area of the rectangles is less than the area of a single rectangle
                    if (sheet.Area - (l.Count * size) < size)
                    {
                        break;
                    }
                }
            }
            // Initialize an empty list of transformations
            List<Matrix2d> result;

            // Add the transformation of each NewRectPos object of the best solution to the result list
            result = new List<Matrix2d>();
            foreach (NewRectPos pos in l)
            {
                result.Add(pos.Transformation);
            }

            return result;
        }


        // Method to calculate NewRectPos positions in given sheet
        private static List<NewRectPos> CalcQ4(Extents2d sheet, out Extents2d bb)
        {
            bb = new Extents2d();
            List<NewRectPos> result = new List<NewRectPos>();
            // Determine whether the layout will be rotated
            bool rotated = (NewRectPos.W > NewRectPos.H);
            // Create a new NewRectPos object to represent a reference rectangle
            NewRectPos rp = new NewRectPos(0, 0, rotated);

            // Calculate the sum of width and height of the block
            var tmp = rp.Width + rp.Height;

            // Check if either width or height of given sheet is insufficient for filling
            if (tmp > sheet.Width + 0.000001 || tmp > sheet.Height + 0.000001)
            {
                // Return an empty list
                return result;
            }

            // Calculate potential rows and columns based on width and height of the sheet and the block
            var mw = Math.Floor((sheet.Width + 0.000001 - rp.Height) / rp.Width);
            var mh = Math.Floor((sheet.Height + 0.000001 - rp.Height) / rp.Width);
            // nh is the number of long sides that fit across one short side. For example, W=30,
            // H=70 gives rp 70 × 30 and nh = 0, so the rows come out empty.
            var nh = Math.Floor((rp.Height + 0.000001) / rp.Width);

            // Limit the column count to the rows that fit
            var bestpct = (nh > mh) ? mh : nh;
            // Limit the row count to the columns that fit
            if (nh > mw) nh = mw;


            // Create bottom row
            {
                double y = sheet.Bottom;

                // Loop over the width of the sheet
                for (int i = 0; i < nh; i++)
                {
                    // Create new NewRectPos object for each rectangle on this row
                    double x = sheet.Left + i * rp.Width;
                    NewRectPos newRect = new NewRectPos(x, y, rotated);
                    result.Add(newRect);
                }
            }

            // Create second row
            {
                // Loop over the width of the sheet
                double x;
                double y;

                for (int i = 0; i < nh; i++)
                {
                    // Create new NewRectPos object for each rectangle on this row
                    x = sheet.Left + rp.Height + i * rp.Width;
                    y = sheet.Bottom + rp.Width * bestpct;
                    NewRectPos newRect = new NewRectPos(x, y, rotated);
                    result.Add(newRect);
                }
            }

            // Create right column
            {
                double x;
                double y;

                // Loop over the height of the sheet
                for (int i = 0; i < bestpct; i++)
                {
                    // Create new NewRectPos object for each rectangle on this column
                    x = sheet.Left + nh * rp.Width;
                    y = sheet.Bottom + i * rp.Width;
                    NewRectPos newRect = new NewRectPos(x, y, !rotated);
                    result.Add(newRect);
                }
            }

            // Create left column
            {
                // Loop over the height of the sheet
                double x;
                double y;

                for (int i = 0; i < bestpct; i++)
                {
                    // Create new NewRectPos object for each rectangle on this column
                    x = sheet.Left;
                    y = sheet.Bottom + rp.Height + i * rp.Width;
                    NewRectPos newRect = new NewRectPos(x, y, !rotated);
                    result.Add(newRect);
                }
            }

            // Return layout of the sheet
            bb = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + nh * rp.Width + rp.Height, sheet.Bottom + nh * rp.Width + rp.Height);
            return result;
        }

        /// <summary>
        /// Collects every sum a·w + b·h ≤ S. The Contains check stops revisiting sums reached by
        /// both paths. Recursion depth grows with S / min(w, h).
        /// </summary>
        private void ConicCombinations(double pos, double w, double h, double S, LowerBoundSortedSet<double> Comb)
        {
            if (pos > S || Comb.Contains(pos))
                return;
            Comb.Add(pos);
            ConicCombinations(pos + w, w, h, S, Comb);
            if (h != w)
                ConicCombinations(pos + h, w, h, S, Comb);
        }

        /// <summary>
        /// For each such sum p, the largest sum not above W − p (and H − p) is a candidate raster
        /// line.
        /// </summary>
        private void ComputeRaster(double rw, double rh, double W, double H, Set<double> X, Set<double> Y)
        {
            LowerBoundSortedSet<double> Comb = new LowerBoundSortedSet<double>();
            ConicCombinations(0, rw, rh, Math.Max(W, H), Comb);
            foreach (double p in Comb)
            {
                double y;
                double v = W - p;
                if (v >= 0 && v <= W)
                {
                    v = Comb.FindLowerBound(v);
                    if (v >= 0 && v <= W)
                    {
                        X.Add(v);
                    }
                }
                y = H - p;
                if (y >= 0 && y <= H)
                {
                    y = Comb.FindLowerBound(y);
                    if (y >= 0 && y <= H)
                    {
                        Y.Add(y);
                    }
                }
            }
        }

        /// <summary>
        ///  This method is used to fill a given rectangular area with rectangles of same dimension.
        /// </summary>
        /// <param name="sheet"> The area where the said rectangles have to be filled.</param>
        /// <param name="rotate"> Which defines whether to fill the rectangle block as as it is or rotate it by 90 degrees</param>
        /// <param name="isrow">If this boolean value is true, in the method checks the fillings of bottom - left rectangle, top right rectangle </param>
        /// <returns>It returns the list of NewRectpos objects in order of X,Y position due to the filling of bounding box. Orders them as it is if needed.</returns>

        private static List<NewRectPos> FillRectangle2(Extents2d sheet, bool rotate, bool isrow)
        {
            Extents2d bb;
            List<NewRectPos> bestsol = new List<NewRectPos>();
            // Initialize a NewRectPos object to represent a rectangle
            NewRectPos r = new NewRectPos(0, 0, rotate);

            // Calculate number of whole rectangles that will fit along the width and height of the sheet
            int mw = (int)Math.Floor((sheet.Width + 0.000001) / r.Width);
            int mh = (int)Math.Floor((sheet.Height + 0.000001) / r.Height);

            // An empty result means not even one rectangle fits.
            if (mw * mh <= 0) return bestsol;

            double size = r.Width * r.Height;

            double x, y;

            if (isrow)
            {
                for (var w = mw; w >= 1; w--)
                {
                    var temp1 = CountRects(w * r.Width, mh * r.Height, rotate, out x, out y);
                    var width = sheet.Width - x;
                    var temp2 = CountRects(width, sheet.Height, !rotate, out x, out y);
                    var temp3 = CountRects(width, sheet.Height - y, rotate, out x, out y);

                    // The counts are only estimates: the actual solution is built by GenerateSol
                    // from the extents it returns, so its count can differ from the estimate.
                    if (temp1 + temp2 + temp3 > bestsol.Count)
                    {
                        bestsol.Clear();
                        bestsol.AddRange(GenerateSol(new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + w * r.Width, sheet.Bottom + mh * r.Height), rotate, out bb));
                        bestsol.AddRange(GenerateSol(new Extents2d(bb.Right, bb.Bottom, sheet.Right, sheet.Top), !rotate, out bb));
                        bestsol.AddRange(GenerateSol(new Extents2d(bb.Left, bb.Top, sheet.Right, sheet.Top), rotate, out bb));
                        if (sheet.Area - bestsol.Count * size < size)
                        {
                            return bestsol;
                        }

                    }
                }
            }
            else
            {
                for (int h = mh; h >= 1; h--)
                {
                    var temp1 = CountRects(mw * r.Width, h * r.Height, rotate, out x, out y);
                    var height = sheet.Height - y;
                    var temp2 = CountRects(sheet.Width, height, !rotate, out x, out y);
                    var temp3 = CountRects(sheet.Width - x, height, rotate, out x, out y);
                    if (temp1 + temp2 + temp3 > bestsol.Count)
                    {
                        
                        bestsol.Clear();
                        bestsol.AddRange(GenerateSol(new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + mw * r.Width, sheet.Bottom + h * r.Height), rotate, out bb));
                        bestsol.AddRange(GenerateSol(new Extents2d(sheet.Left, bb.Top, sheet.Right, sheet.Top), !rotate, out bb));
                        bestsol.AddRange(GenerateSol(new Extents2d(bb.Right, bb.Bottom, sheet.Right, sheet.Top), rotate, out bb));
                        if (sheet.Area - bestsol.Count * size < size)
                        {
                            return bestsol;
                        }

                    }
                }
            }

            return bestsol;
            
        }

        private static int CountRects(Extents2d sheet, bool rotate, out Extents2d bb)
        {
            var r = new NewRectPos(0, 0, rotate);
            var mw = (int)Math.Floor((sheet.Width + 0.000001) / r.Width);
            var mh = (int)Math.Floor((sheet.Height + 0.000001) / r.Height);
            bb = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + mw * r.Width, sheet.Bottom + mh * r.Height);
            return mw * mh;
        }

        /// <summary>
        /// x and y return the extent used by the whole-count grid, not a position.
        /// </summary>
        private static int CountRects(double W, double H, bool rotate, out double x, out double y)
        {
            var rx = rotate ? NewRectPos.H : NewRectPos.W;
            var ry = rotate ? NewRectPos.W : NewRectPos.H;
            var mw = (int)Math.Floor((W + 0.000001) / rx);
            var mh = (int)Math.Floor((H + 0.000001) / ry);
            x = mw * rx;
            y = mh * ry;
            return mw * mh;
        }

        private static List<NewRectPos> GenerateSol(Extents2d sheet, bool rotate, out Extents2d bb)
        {
            var result = new List<NewRectPos>();
            var r = new NewRectPos(0, 0, rotate);
            var mw = (int)Math.Floor((sheet.Width + 0.000001) / r.Width);
            var mh = (int)Math.Floor((sheet.Height + 0.000001) / r.Height);
            bb = new Extents2d(sheet.Left, sheet.Bottom, sheet.Left + mw * r.Width, sheet.Bottom + mh * r.Height);
            // Output is column-major: all rows of one column before the next column.
            for (int x = 0; x < mw; x++)
            {
                var firstX = sheet.Left + x * r.Width;
                for (int y = 0; y < mh; y++)
                {
                    result.Add(new NewRectPos(firstX, sheet.Bottom + y * r.Height, rotate));
                }
            }
            return result;
        }

        // Inner class to store information about the position and rotation of a rectangle
        internal class NewRectPos
        {
            // Static fields to store the width and height of the rectangle
            public static double W;
            public static double H;

            // Private fields to store the x and y coordinates and rotation flag of the rectangle
            private double x, y;
            private bool rotated;

            // Constructor to create a new NewRectPos object with the specified x and y coordinates and rotation flag
            public NewRectPos(double x, double y, bool rot)
            {
                this.x = x;
                this.y = y;
                rotated = rot;
            }

            // Getter for the width of the rectangle, taking rotation into account
            public double Width
            {
                get
                {
                    if (!rotated)
                        return W;
                    return H;
                }
            }

            // Getter for the height of the rectangle, taking rotation into account
            public double Height
            {
                get
                {
                    if (rotated == false)
                        return H;
                    return W;
                }
            }

            // Property to return the position of the rectangle as a Point2d object
            public Point2d Pos
            {
                get
                {
                    return new Point2d(x, y);
                }
            }

            public Matrix2d Transformation
            {
                get
                {
                    if ( !rotated )
                    {
                        return Matrix2d.CreateTranslation(x, y);
                    }
                    else
                    {
                        // Rotating +90° about the origin moves the shape into negative x. Shifting
                        // by Width (the rotated width) brings its lower-left back to (x, y).
                        return Matrix2d.CreateRotation(Math.PI*0.5) *
                            Matrix2d.CreateTranslation(x + Width, y);
                    }
                }
            }

            // Property to return the extents of the rectangle as an Extents2d object
            public Extents2d Extents
            {
                get
                {
                    return new Extents2d(x, y, x + Width, y + Height);
                }
            }
        }
    }
}
