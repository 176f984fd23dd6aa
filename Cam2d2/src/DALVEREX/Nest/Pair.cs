/*
 * Finds where a second copy of a part, turned half a turn, can sit beside the first without
 * overlap, and returns that placement as a transform; PairSeparationX instead returns an x spacing
 * for an unrotated copy. Most pair methods keep only outline and open polylines and build SpanGrid
 * cell maps of both copies, with a cell size equal to the larger extent divided by gridcount. They
 * embed the first grid in a padded grid and slide the second over its offsets, keeping the best
 * non-overlapping offset under a method-specific score. That offset is converted to world units
 * and applied to the second copy, and BumpDistance pushes along the axes close the remaining gap.
 * Scans pump Windows messages and stop early when CoreAPI.IsEscapeDown reports true, keeping the
 * best offset found so far.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.Nest
{
    /// <summary>
    /// Has no fields; all state lives in the locals of each static call, which builds new Poly2d or
    /// Region2d objects from the input list.
    /// </summary>
    public class Pair
    {
        /// <summary>
        /// Picks the offset whose combined grid bounding box has the fewest cells. Both sets are
        /// first shifted to the origin, so the grid offset maps straight onto world space and diff
        /// goes only into the returned matrix. gridcount should be positive: a 200 by 50 outline
        /// with gridcount 100 gives 2-unit cells. If no free offset is found, embxpt and embypt
        /// stay 0 and that offset is used.
        /// </summary>
        public static DALVEREX.Genamo.Matrix2d PairMinBoxArea(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            // Half-turn rotation applied to each polyline of the second copy.
            DALVEREX.Genamo.Matrix2d mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI);
            DALVEREX.Genamo.Extents2d ext1 = new DALVEREX.Genamo.Extents2d();
            DALVEREX.Genamo.Extents2d ext2 = new DALVEREX.Genamo.Extents2d();
            List<DALVEREX.Genamo.Poly2d> pl1 = new List<DALVEREX.Genamo.Poly2d>();
            List<DALVEREX.Genamo.Poly2d> pl2 = new List<DALVEREX.Genamo.Poly2d>();
            
            // Closed polylines with any other Direction are left out of both grids and of the bump
            // tests.
            foreach (DALVEREX.Genamo.Poly2d p in poly)
            {
                if (p.Direction == DALVEREX.Genamo.Direction.Outline || p.Open)
                {
                    pl1.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2[pl2.Count - 1].Transform(mat);
                    // ext1 and ext2 collect the joint extents of all kept polylines, used to
                    // normalise each set and later to derive diff.
                    ext1.Append(pl1[pl1.Count - 1].Extents);
                    ext2.Append(pl2[pl2.Count - 1].Extents);
                }
            }

            foreach (DALVEREX.Genamo.Poly2d p in pl1)
            {
                // Shifting each set by its own lower-left corner puts both grids on a common
                // origin.
                p.Translate(-ext1.Left, -ext1.Bottom);
            }

            foreach (DALVEREX.Genamo.Poly2d p in pl2)
            {
                p.Translate(-ext2.Left, -ext2.Bottom);
            }


            double gridsize = Math.Max(ext1.Width, ext1.Height) / gridcount;
            DALVEREX.Genamo.SpanGrid sg1 = new DALVEREX.Genamo.SpanGrid(pl1, gridsize);
            DALVEREX.Genamo.SpanGrid sg2 = new DALVEREX.Genamo.SpanGrid(pl2, gridsize);
            int width1 = sg1.Width;
            int height1 = sg1.Height;
            int width2 = sg2.Width;
            int height2 = sg2.Height;
            // The padded grid leaves width2 columns and height2 rows on each side of sg1, so sg2
            // can lie fully left, right, below or above it. Example: width1 10 and width2 8 give
            // 26 columns with sg1 in columns 8 to 17.
            DALVEREX.Genamo.SpanGrid sg = new DALVEREX.Genamo.SpanGrid(width1 + width2 + width2, height1 + height2 + height2, new System.Drawing.Point(0,0), gridsize);
            sg.Insert(sg1, width2, height2);
            int embypt = 0;
            int embxpt = 0;
            double minBoxArea = -1;
            // yoff starts at height2, so sg2's bottom is never below sg1's bottom and spanymin
            // always equals height2; the upper bound keeps sg2 inside the grid.
            for (int yoff = height2; yoff < sg.Height - height2; ++yoff)
            {
                // Pumping messages keeps the window responsive; the inner break only ends the
                // current row, and this row-level check then ends the whole scan.
                System.Windows.Forms.Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) break;
                
                int spanymin = Math.Min(height2, yoff);
                int spanymax = Math.Max(height2 + sg1.Height, yoff + sg2.Height);
                int skip = 1;
        
                // xoff stops at width1 + width2 - 1 so sg2's right edge stays inside sg; skip is
                // the step, which Overlap may enlarge through its ref argument.
                for (int xoff = 0; xoff < sg.Width - width2; xoff += skip)
                {
                    System.Windows.Forms.Application.DoEvents();
                    if (CoreAPI.IsEscapeDown()) break;
                        
                    int spanxmin = Math.Min(width2, xoff);
                    int spanxmax = Math.Max(width2 + sg1.Width, xoff + sg2.Width);
                    // Cell count of the box around both grids. Example: width1 10, width2 8, xoff
                    // 4 gives columns 4 to 18, a span of 14.
                    double area = (spanxmax - spanxmin) * (spanymax - spanymin);
                    // A position already worse than the best is not tested for overlap, and skip
                    // is reset to 1 so a step set by an earlier Overlap call is not reused here.
                    if (minBoxArea > 0 && area > minBoxArea)
                    {
                        skip = 1;
                    }
                    else
                    {
                        if (!sg.Overlap(sg2, xoff, yoff, ref skip))
                        { 
                            // Strict less-than keeps the first offset found on ties, with rows
                            // scanned bottom up and columns left to right.
                            if (minBoxArea < 0 || area < minBoxArea)
                            {
                                minBoxArea = area;
                                embypt = yoff;
                                embxpt = xoff;
                            }
                        }
                    }
                }
            }

            // diff relates the two sets' original lower-left corners, which the normalisation
            // above removed; it is restored only in the returned matrix.
            DALVEREX.Genamo.Vector2d diff = ext1.BottomLeft - ext2.BottomLeft;
            double xoffset, yoffset;
            sg.GridToWorld(embxpt, embypt, out xoffset, out yoffset);
            // The grid's world offset minus the padding of width2 and height2 cells places pl2
            // relative to pl1 as the scan found it.
            mat = DALVEREX.Genamo.Matrix2d.CreateTranslation(xoffset, yoffset) * 
            DALVEREX.Genamo.Matrix2d.CreateTranslation(-width2 * gridsize, -height2 * gridsize);
            foreach (DALVEREX.Genamo.Poly2d p in pl2)
            {
                p.Transform(mat);
            }
            // pl2 already holds the rotated, normalised shape, so the half-turn and diff are added
            // only to the returned matrix before Bump appends the axis pushes.
            mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI) * DALVEREX.Genamo.Matrix2d.CreateTranslation(diff.x,diff.y) * mat;
            return Bump(mat,pl1,pl2, gridsize);
        }
        /// <summary>
        /// Closes the gap left by grid rounding: measures how far pl2 can move toward pl1 along
        /// each axis within 100 cells, takes the shorter direction per axis and appends that
        /// translation to mat. pl2 is moved in x before the vertical distances are measured, so the
        /// y push is found from the moved position; pl2 is not moved in y.
        /// </summary>
        private static DALVEREX.Genamo.Matrix2d Bump(DALVEREX.Genamo.Matrix2d mat, List<DALVEREX.Genamo.Poly2d> pl1, List<DALVEREX.Genamo.Poly2d> pl2, double gridsize)
        {
            //right
            double ldright = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI, gridsize * 100, null);

            //left
            double ldleft = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, 0, gridsize * 100, null);

            double dirx = 0;

            // Distances at or above the limit count as no contact and leave dirx at 0; on a tie
            // the angle-PI distance wins and gives a negative x move. Example: 3 at PI and 7 at 0
            // with a limit of 200 gives dirx of -3.
            if (ldright <= ldleft && ldright < gridsize * 100)
            {
                dirx = -ldright;
            }
            else if (ldleft <= ldright && ldleft < gridsize * 100)
            {
                dirx = ldleft;
            }
            foreach (DALVEREX.Genamo.Poly2d p in pl2)
            {
                p.Translate(dirx, 0);
            }

            //up
            double ldup = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI * 0.5, gridsize * 100, null);

            //down
            double lddown = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI * (1.5), gridsize * 100, null);

            double diry = 0;

            // Same rule vertically: a distance along 1.5 PI gives a negative y move, one along 0.5
            // PI a positive one, and ties go to 1.5 PI.
            if (lddown <= ldup && lddown < gridsize * 100)
            {
                diry = -lddown;
            }
            else if (ldup <= lddown && ldup < gridsize * 100)
            {
                diry = ldup;
            }
            mat *= DALVEREX.Genamo.Matrix2d.CreateTranslation(dirx, diry);
            return mat;
        }

        /// <summary>
        /// Same scan as PairMinBoxArea, but it scores the perimeter of the combined grid box and
        /// does not shift the polylines to the origin. Instead, diff is applied to pl2 together
        /// with the grid offset, so pl2 stands in pl1's frame before the bump.
        /// </summary>
        public static DALVEREX.Genamo.Matrix2d PairMinBoxLength(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            DALVEREX.Genamo.Matrix2d mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI);
            DALVEREX.Genamo.Extents2d ext1 = new DALVEREX.Genamo.Extents2d();
            DALVEREX.Genamo.Extents2d ext2 = new DALVEREX.Genamo.Extents2d();
            List<DALVEREX.Genamo.Poly2d> pl1 = new List<DALVEREX.Genamo.Poly2d>();
            List<DALVEREX.Genamo.Poly2d> pl2 = new List<DALVEREX.Genamo.Poly2d>();
            foreach (DALVEREX.Genamo.Poly2d p in poly)
            {
                if (p.Direction == DALVEREX.Genamo.Direction.Outline || p.Open)
                {
                    pl1.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2[pl2.Count - 1].Transform(mat);
                    ext1.Append(pl1[pl1.Count - 1].Extents);
                    ext2.Append(pl2[pl2.Count - 1].Extents);
                }
            }

           
            double gridsize = Math.Max(ext1.Width, ext1.Height) / gridcount;
            DALVEREX.Genamo.SpanGrid sg1 = new DALVEREX.Genamo.SpanGrid(pl1, gridsize);
            DALVEREX.Genamo.SpanGrid sg2 = new DALVEREX.Genamo.SpanGrid(pl2, gridsize);
            int width1 = sg1.Width;
            int height1 = sg1.Height;
            int width2 = sg2.Width;
            int height2 = sg2.Height;
            DALVEREX.Genamo.SpanGrid sg = new DALVEREX.Genamo.SpanGrid(width1 + width2 + width2, height1 + height2 + height2, new System.Drawing.Point(0, 0), gridsize);
            sg.Insert(sg1, width2, height2);
            int embypt = 0;
            int embxpt = 0;
            double minBoxLength = -1;
            for (int yoff = height2; yoff < sg.Height - height2; ++yoff)
            {
                System.Windows.Forms.Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) break;
                int spanymin = Math.Min(height2, yoff);
                int spanymax = Math.Max(height2 + sg1.Height, yoff + sg2.Height);
                int skip = 1;

                for (int xoff = 0; xoff < sg.Width - width2; xoff += skip)
                {
                    System.Windows.Forms.Application.DoEvents();
                    if (CoreAPI.IsEscapeDown()) break;
                    int spanxmin = Math.Min(width2, xoff);
                    int spanxmax = Math.Max(width2 + sg1.Width, xoff + sg2.Width);
                    // Perimeter in cells: a 14 by 10 span gives 48.
                    double length = (spanxmax - spanxmin) * 2.0 + (spanymax - spanymin) * 2.0;
                    // Longer positions skip the overlap test, and skip is reset so the next column
                    // is still visited.
                    if (minBoxLength > 0 && length > minBoxLength)
                    {
                        skip = 1;
                    }
                    else
                    {
                        if (!sg.Overlap(sg2, xoff, yoff, ref skip))
                        {
                            if (minBoxLength < 0 || length < minBoxLength)
                            {                               
                                minBoxLength = length;
                                embypt = yoff;
                                embxpt = xoff;
                            }
                        }
                    }
                }
            }

            DALVEREX.Genamo.Vector2d diff = ext1.BottomLeft - ext2.BottomLeft;
             
            double xoffset, yoffset;
            sg.GridToWorld(embxpt, embypt, out xoffset, out yoffset);
            // Unlike in PairMinBoxArea, diff is part of this matrix, so pl2 receives it too.
            mat = DALVEREX.Genamo.Matrix2d.CreateTranslation(diff.x, diff.y) *
            DALVEREX.Genamo.Matrix2d.CreateTranslation(xoffset, yoffset) *
                DALVEREX.Genamo.Matrix2d.CreateTranslation(-(width2) * gridsize,  -(height2) * gridsize);
            foreach (DALVEREX.Genamo.Poly2d p in pl2)
            {
                p.Transform(mat);             
            }

            

            // The half-turn goes only into the returned matrix, since pl2 already holds the
            // rotated shape.
            mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI) * mat;
            
            return Bump(mat, pl1, pl2, gridsize);
        }

        /// <summary>
        /// Works on whole regions rather than this class's grid scan. All input polylines are
        /// wrapped in a Region2d, a copy is rotated a half turn, and SpanGrid2.Cluster supplies the
        /// offset, with 150 passed as its third argument. The result combines the half-turn with
        /// that offset.
        /// </summary>
        public static DALVEREX.Genamo.Matrix2d Cluster(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            DALVEREX.Genamo.Region2d pl1 = new DALVEREX.Genamo.Region2d(poly);
            DALVEREX.Genamo.Region2d pl2 = new DALVEREX.Genamo.Region2d(pl1);
            pl2.Rotate(Math.PI);

            DALVEREX.Genamo.Vector2d vect = DALVEREX.DORROTRA.Nest2.SpanGrid2.Cluster(pl1, pl2, 150);
            return DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI) * DALVEREX.Genamo.Matrix2d.CreateTranslation(vect.x, vect.y);    
        }

        /// <summary>
        /// Keeps the non-overlapping offset with the largest product of the column and row counts
        /// computed below, and returns the half-turn, diff and grid offset followed by the Bump
        /// pushes. Pruning is reversed here: a score below the best skips the overlap check.
        /// </summary>
        public static DALVEREX.Genamo.Matrix2d PairMaxBoxOverlap(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            
            DALVEREX.Genamo.Matrix2d mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI);
            DALVEREX.Genamo.Extents2d ext1 = new DALVEREX.Genamo.Extents2d();
            DALVEREX.Genamo.Extents2d ext2 = new DALVEREX.Genamo.Extents2d();
            List<DALVEREX.Genamo.Poly2d> pl1 = new List<DALVEREX.Genamo.Poly2d>();
            List<DALVEREX.Genamo.Poly2d> pl2 = new List<DALVEREX.Genamo.Poly2d>();
            foreach (DALVEREX.Genamo.Poly2d p in poly)
            {
                if (p.Direction == DALVEREX.Genamo.Direction.Outline || p.Open)
                {
                    pl1.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2[pl2.Count - 1].Transform(mat);
                    ext1.Append(pl1[pl1.Count - 1].Extents);
                    ext2.Append(pl2[pl2.Count - 1].Extents);
                }
            }

            double gridsize = Math.Max(ext1.Width, ext1.Height) / gridcount;
            DALVEREX.Genamo.SpanGrid sg1 = new DALVEREX.Genamo.SpanGrid(pl1, gridsize);
            DALVEREX.Genamo.SpanGrid sg2 = new DALVEREX.Genamo.SpanGrid(pl2, gridsize);
            int width1 = sg1.Width;
            int height1 = sg1.Height;
            int width2 = sg2.Width;
            int height2 = sg2.Height;
            DALVEREX.Genamo.SpanGrid sg = new DALVEREX.Genamo.SpanGrid(width1 + width2 + width2, height1 + height2 + height2, new System.Drawing.Point(0, 0), gridsize);
            sg.Insert(sg1, width2, height2);
            int embypt = 0;
            int embxpt = 0;
            double overlap = -1;
            for (int yoff = height2; yoff < sg.Height - height2; ++yoff)
            {
                System.Windows.Forms.Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) break;
                // Rows from sg2's bottom up to sg1's top. Example: height1 10, height2 10 and yoff
                // 12 give 8; yoff never exceeds height1 + height2 - 1, so the value is at least 1.
                int spanheight = height2 + sg1.Height - yoff;
                int skip = 1;

                for (int xoff = 0; xoff < sg.Width - width2; xoff += skip)
                {
                    System.Windows.Forms.Application.DoEvents();
                    if (CoreAPI.IsEscapeDown()) break;
                    // From xoff = width2 on, columns are counted from sg2's left edge to sg1's
                    // right edge; before that the count runs from sg1's left edge to sg2's right
                    // edge, which reduces to xoff. Example: width1 10, width2 8: xoff 12 gives 6,
                    // xoff 5 gives 5.
                    int spanwidth = width2 + sg1.Width - xoff;
                    if (xoff < width2)
                    {
                        spanwidth = (xoff + sg2.Width) - width2;
                    }

                    double area = spanwidth * (spanheight);
                    // While the best is still 0, as after a hit at xoff 0, no position is pruned.
                    if (overlap > 0 && area < overlap)
                    {
                        skip = 1;
                    }
                    else
                    {
                        if (!sg.Overlap(sg2, xoff, yoff, ref skip))
                        {
                            // Strict greater-than keeps the first offset found on ties.
                            if (overlap < 0 || area > overlap)
                            {
                                overlap = area;
                                embypt = yoff;
                                embxpt = xoff;                                                           
                            }
                        }
                    }
                    
                }
                                
            }

            DALVEREX.Genamo.Vector2d diff = ext1.BottomLeft - ext2.BottomLeft;

            double xoffset, yoffset;
            sg.GridToWorld(embxpt, embypt, out xoffset, out yoffset);
            // Same composition as in PairMinBoxLength: diff, then the grid position less the
            // padding cells.
            mat =
            DALVEREX.Genamo.Matrix2d.CreateTranslation(diff.x, diff.y) *
            DALVEREX.Genamo.Matrix2d.CreateTranslation(xoffset, yoffset) *
            DALVEREX.Genamo.Matrix2d.CreateTranslation(-(width2) * gridsize, -(height2) * gridsize);
            for (int i = 0; i < pl2.Count; i++)
            {
                pl2[i].Transform(mat);
            }
            
            //Flips the pair back
            mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI) * mat; 
            
            return Bump(mat, pl1, pl2, gridsize);
        }

        /// <summary>
        /// Chooses the free offset whose grid-box centre lies nearest the centre of sg1's box,
        /// comparing squared cell distances. It then applies the same axis pushes as Bump, written
        /// out inline.
        /// </summary>
        public static DALVEREX.Genamo.Matrix2d PairMinCGDist(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            DALVEREX.Genamo.Matrix2d mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI);
            DALVEREX.Genamo.Extents2d ext1 = new DALVEREX.Genamo.Extents2d();
            DALVEREX.Genamo.Extents2d ext2 = new DALVEREX.Genamo.Extents2d();
            List<DALVEREX.Genamo.Poly2d> pl1 = new List<DALVEREX.Genamo.Poly2d>();
            List<DALVEREX.Genamo.Poly2d> pl2 = new List<DALVEREX.Genamo.Poly2d>();
            foreach (DALVEREX.Genamo.Poly2d p in poly)
            {
                if (p.Direction == DALVEREX.Genamo.Direction.Outline || p.Open)
                {
                    pl1.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2[pl2.Count - 1].Transform(mat);
                    ext1.Append(pl1[pl1.Count - 1].Extents);
                    ext2.Append(pl2[pl2.Count - 1].Extents);
                }
            }
            double gridsize = Math.Max(ext1.Width, ext1.Height) / gridcount;
            DALVEREX.Genamo.SpanGrid sg1 = new DALVEREX.Genamo.SpanGrid(pl1, gridsize);
            DALVEREX.Genamo.SpanGrid sg2 = new DALVEREX.Genamo.SpanGrid(pl2, gridsize);
            int width1 = sg1.Width;
            int height1 = sg1.Height;
            int width2 = sg2.Width;
            int height2 = sg2.Height;
            DALVEREX.Genamo.SpanGrid sg = new DALVEREX.Genamo.SpanGrid(width1 + width2 + width2, height1 + height2 + height2, new System.Drawing.Point(0, 0), gridsize);
            sg.Insert(sg1, width2, height2);
            int embypt = 0;
            int embxpt = 0;
            double minDistsq = -1;
            Point cg = sg1.Centroid();
            Point cg2 = sg2.Centroid();

            // The score uses the grid-box midpoints with integer division (width1 7 gives 3), and
            // sg1's midpoint is then moved by the padding to its place in sg.
            cg.X = width1 / 2;
            cg.Y = height1 / 2;

            cg2.X = width2 / 2;
            cg2.Y = height2 / 2;

            cg.X = cg.X + width2;
            cg.Y = cg.Y + height2; 

            for (int yoff = height2; yoff < sg.Height - height2; ++yoff)
            {
                System.Windows.Forms.Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) break;

                int skip = 1;
                for (int xoff = 0; xoff < sg.Width - width2; xoff += skip)
                {
                    System.Windows.Forms.Application.DoEvents();
                    if (CoreAPI.IsEscapeDown()) break;

                    // Squared distance between the two centres at this offset. Example: cg (12,9),
                    // cg2 (4,4), xoff 6, yoff 5 give u1 2 and v1 0, so 4.
                    double u1 = cg.X - (cg2.X + xoff);
                    double v1 = cg.Y - (cg2.Y + yoff);
                    double sumSquares = u1 * u1 + v1 * v1;
                    // Farther positions skip the overlap test; once a best of 0 is stored nothing
                    // is pruned.
                    if (minDistsq > 0 && sumSquares > minDistsq)
                    {
                        skip = 1;
                    }
                    else
                    {
                        if (!sg.Overlap(sg2, xoff, yoff, ref skip))
                        {                            
                            if (minDistsq < 0 || sumSquares < minDistsq)
                            {
                                minDistsq = sumSquares;
                                embypt = yoff;
                                embxpt = xoff;                                
                            }
                        }
                    }
                }
            }

            DALVEREX.Genamo.Vector2d diff = ext1.BottomLeft - ext2.BottomLeft;
            
            double xoffset, yoffset;
            sg.GridToWorld(embxpt, embypt, out xoffset, out yoffset);
            // diff, grid position and padding are combined as in PairMaxBoxOverlap and applied to
            // pl2 before measuring the pushes.
            mat = 
                DALVEREX.Genamo.Matrix2d.CreateTranslation(diff.x, diff.y) *
                DALVEREX.Genamo.Matrix2d.CreateTranslation(xoffset, yoffset) *
                DALVEREX.Genamo.Matrix2d.CreateTranslation(-(width2) * gridsize, -(height2) * gridsize);

            for (int i = 0; i < pl2.Count; i++)
            {
                pl2[i].Transform(mat);
            }
            

            //Flips the pair back
            mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI) * mat;            

            //right
            double ldright = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI, gridsize * 100, null);

            //left
            double ldleft = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, 0, gridsize * 100, null);

            // The pushes follow Bump's rule: on each axis, the shorter distance that is within the
            // limit, with ties going to the angle-PI and angle-1.5PI sides. pl2 is moved in x
            // before the vertical distances are measured.
            double dirx = 0;

            if (ldright <= ldleft && ldright < gridsize * 100)
            {
                dirx = -ldright;
            }
            else if (ldleft <= ldright && ldleft < gridsize * 100)
            {
                dirx = ldleft;
            }
            for (int i = 0; i < pl2.Count; i++)
            {
                pl2[i].Translate(dirx, 0);
            }


            //up
            double ldup = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI * 0.5, gridsize * 100, null);
            //down
            double lddown = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI * (1.5), gridsize * 100, null);
            double diry = 0;

            if (lddown <= ldup && lddown < gridsize * 100)
            {
                diry = -lddown;
            }
            else if (ldup <= lddown && ldup < gridsize * 100)
            {
                diry = ldup;
            }
            // Both pushes are appended after the half-turn and the scan offset.
            mat *= DALVEREX.Genamo.Matrix2d.CreateTranslation(dirx, diry);

            return mat;
        }
        
        /// <summary>
        /// Scores each free offset by the area of the polygon GrahamScanPoly builds from both
        /// copies' hull points, keeps the smallest, and ends with a push along one axis only. There
        /// is no pruning, so a hull is built at every free offset the scan reaches.
        /// </summary>
        public static DALVEREX.Genamo.Matrix2d PairMinConvHull(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            DALVEREX.Genamo.Matrix2d mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI);
            DALVEREX.Genamo.Extents2d ext1 = new DALVEREX.Genamo.Extents2d();
            DALVEREX.Genamo.Extents2d ext2 = new DALVEREX.Genamo.Extents2d();
            List<DALVEREX.Genamo.Poly2d> pl1 = new List<DALVEREX.Genamo.Poly2d>();
            List<DALVEREX.Genamo.Poly2d> pl2 = new List<DALVEREX.Genamo.Poly2d>();
            foreach (DALVEREX.Genamo.Poly2d p in poly)
            {
                if (p.Direction == DALVEREX.Genamo.Direction.Outline || p.Open)
                {
                    pl1.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2[pl2.Count - 1].Transform(mat);
                    ext1.Append(pl1[pl1.Count - 1].Extents);
                    ext2.Append(pl2[pl2.Count - 1].Extents);
                }
            }

            double gridsize = Math.Max(ext1.Width, ext1.Height) / gridcount;
            DALVEREX.Genamo.SpanGrid sg1 = new DALVEREX.Genamo.SpanGrid(pl1, gridsize);
            DALVEREX.Genamo.SpanGrid sg2 = new DALVEREX.Genamo.SpanGrid(pl2, gridsize);
            int width1 = sg1.Width;
            int height1 = sg1.Height;
            int width2 = sg2.Width;
            int height2 = sg2.Height;
            DALVEREX.Genamo.SpanGrid sg = new DALVEREX.Genamo.SpanGrid(width1 + width2 + width2, height1 + height2 + height2, new System.Drawing.Point(0, 0), gridsize);
            sg.Insert(sg1, width2, height2);
            int embypt = 0;
            int embxpt = 0;
            double minArea = -1;
            
            // Points come from the first NodeCount entries of each kept polyline, taken after
            // pl2's half-turn, so cvs2 is the hull of the rotated copy.
            List<DALVEREX.Genamo.Point2d> p1 = new List<DALVEREX.Genamo.Point2d>();
            foreach (DALVEREX.Genamo.Poly2d pl in pl1)
            {
                for (int i = 0; i < pl.NodeCount; i++)
                {
                    p1.Add(pl.Points[i]);                    
                }                
            }

            List<DALVEREX.Genamo.Point2d> p2 = new List<DALVEREX.Genamo.Point2d>();
            foreach (DALVEREX.Genamo.Poly2d pl in pl2)
            {
                for (int i = 0; i < pl.NodeCount; i++)
                {
                    p2.Add(pl.Points[i]);
                }
            }

            List<DALVEREX.Genamo.Point2d> cvs1 = DALVEREX.Genamo.ConvexHull2d.GrahamScan(p1);
            List<DALVEREX.Genamo.Point2d> cvs2 = DALVEREX.Genamo.ConvexHull2d.GrahamScan(p2);

            DALVEREX.Genamo.Vector2d diff = ext1.BottomLeft - ext2.BottomLeft;


            for (int yoff = height2; yoff < sg.Height - height2; ++yoff)
            {
                System.Windows.Forms.Application.DoEvents();
                if (CoreAPI.IsEscapeDown()) break;

                int skip = 1;
                for (int xoff = 0; xoff < sg.Width - width2; xoff += skip)
                {
                    System.Windows.Forms.Application.DoEvents();
                    if (CoreAPI.IsEscapeDown()) break;
                    if (!sg.Overlap(sg2, xoff, yoff, ref skip))
                    {
                        double xoffset;
                        double yoffset;
                        sg.GridToWorld(xoff, yoff, out xoffset, out yoffset);
                        // The same world offset the final matrix applies: diff plus the grid
                        // position minus the padding, computed here so the hull can be moved
                        // without touching pl2.
                        xoffset = diff.x + xoffset - width2 * gridsize;
                        yoffset = diff.y + yoffset - height2 * gridsize;
                        // Only the second copy's hull points are moved; cvs1 is reused unchanged
                        // for every offset.
                        List<DALVEREX.Genamo.Point2d> CvT = new List<DALVEREX.Genamo.Point2d>();
                        foreach (DALVEREX.Genamo.Point2d p in cvs2)
                        {
                            CvT.Add(new Point2d(p.X + xoffset, p.Y + yoffset));
                        }

                        // Strict less-than keeps the first minimum found in scan order.
                        double u1 = DALVEREX.Genamo.ConvexHull2d.GrahamScanPoly(cvs1, CvT).Area;
                        if (minArea < 0 || u1 < minArea)
                        {
                            minArea = u1;
                            embypt = yoff;
                            embxpt = xoff;
                        }
                    }
                }
            }

            diff = ext1.BottomLeft - ext2.BottomLeft;

            double dxoffset, dyoffset;
            sg.GridToWorld(embxpt, embypt, out dxoffset, out dyoffset);
            mat =
                DALVEREX.Genamo.Matrix2d.CreateTranslation(diff.x, diff.y) *
                DALVEREX.Genamo.Matrix2d.CreateTranslation(dxoffset, dyoffset) *
                DALVEREX.Genamo.Matrix2d.CreateTranslation(-(width2) * gridsize, -(height2) * gridsize);
            for (int i = 0; i < pl2.Count; i++)
            {
                pl2[i].Transform(mat);
            }

            //Flips the pair back
            mat = DALVEREX.Genamo.Matrix2d.CreateRotation(Math.PI) * mat;

            //run the rest of the bump algorithm
            double pbdright, pbdleft, pbdup, pbddown, pdx, pdy;
            // All four distances are measured from the same position, because pl2 is not moved
            // between these calls.
            pbdright = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI, gridsize * 100, null);
            pbdleft = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, 0, gridsize * 100, null);
            pbdup = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, 0.5 * Math.PI, gridsize * 100, null);
            pbddown = DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, 1.5 * Math.PI, gridsize * 100, null);
            pdx = 0;
            if (pbdright <= pbdleft && pbdright < gridsize * 100)
            {
                pdx = -pbdright;
            }
            else if (pbdleft <= pbdright && pbdleft < gridsize * 100)
            {
                pdx = pbdleft;
            }
            pdy = 0;
            if (pbddown <= pbdup && pbddown < gridsize * 100)
            {
                pdy = -pbddown;
            }
            else if (pbdup <= pbddown && pbdup < gridsize * 100)
            {
                pdy = pbdup;
            }
            // Only one axis moves: the smaller push, with ties going to x. Example: pdx -3 and pdy
            // 5 move x by -3; when neither axis is within range, both are 0 and x moves by 0.
            if (Math.Abs(pdx) <= Math.Abs(pdy))
            {
                mat *= DALVEREX.Genamo.Matrix2d.CreateTranslation(pdx, 0);
            }
            else
            {
                mat *= DALVEREX.Genamo.Matrix2d.CreateTranslation(0, pdy);
            }
            return mat;         
        }

        /// <summary>
        /// Returns how far along x a second, unrotated copy must be shifted to sit beside the first
        /// without overlap. Both copies are shifted to the origin and only yoff 0 is tried, so they
        /// stay at the same height.
        /// </summary>
        public static double PairSeparationX(List<DALVEREX.Genamo.Poly2d> poly, int gridcount)
        {
            DALVEREX.Genamo.Extents2d ext1 = new DALVEREX.Genamo.Extents2d();
            DALVEREX.Genamo.Extents2d ext2 = new DALVEREX.Genamo.Extents2d();
            List<DALVEREX.Genamo.Poly2d> pl1 = new List<DALVEREX.Genamo.Poly2d>();
            List<DALVEREX.Genamo.Poly2d> pl2 = new List<DALVEREX.Genamo.Poly2d>();
            foreach (DALVEREX.Genamo.Poly2d p in poly)
            {
                if (p.Direction == DALVEREX.Genamo.Direction.Outline || p.Open)
                {
                    pl1.Add(new DALVEREX.Genamo.Poly2d(p));
                    pl2.Add(new DALVEREX.Genamo.Poly2d(p));
                    ext1.Append(pl1[pl1.Count - 1].Extents);
                    ext2.Append(pl2[pl2.Count - 1].Extents);
                }
            }

            for (int i = 0; i < pl1.Count; i++)
            {
                pl1[i].Translate(-ext1.Left, -ext1.Bottom);
            }

            for (int i = 0; i < pl2.Count; i++)
            {
                pl2[i].Translate(-ext2.Left, -ext2.Bottom);
            }

            double gridsize = Math.Max(ext1.Width, ext1.Height) / gridcount;
            DALVEREX.Genamo.SpanGrid sg1 = new DALVEREX.Genamo.SpanGrid(pl1, gridsize);
            DALVEREX.Genamo.SpanGrid sg2 = new DALVEREX.Genamo.SpanGrid(pl2, gridsize);
            int width1 = sg1.Width;
            int height1 = sg1.Height;
            int width2 = sg2.Width;
            int height2 = sg2.Height;
            // The grid is one copy high and holds sg1 at its left edge, with room for sg2 plus one
            // spare column. Example: width1 and width2 of 20 give 41 columns, and xoff is tried
            // from 0 to 21 inclusive.
            DALVEREX.Genamo.SpanGrid sg = new DALVEREX.Genamo.SpanGrid(width1 + width2 + 1, height1, 
                                                             new System.Drawing.Point(0, 0), gridsize);
            
            sg.Insert(sg1, 0, 0);
            
            int embypt = 0;
            int embxpt = -1;
            int step = 1;
            // The first non-overlapping offset wins; step comes back from Overlap and may jump
            // several columns.
            for (int xoff = 0; xoff <= sg.Width - width2; xoff += step)
            {
                if (!sg.Overlap(sg2, xoff, 0, ref step))
                {
                    embxpt = xoff;
                    break;
                }                
            }

            // If every offset overlaps, sg2 starts just past sg1's width.
            if (embxpt < 0)
            {
                embxpt = width1;
            }

            double xoffset, yoffset;
            sg.GridToWorld(embxpt, embypt, out xoffset, out yoffset);

            for (int i = 0; i < pl2.Count; i++)
            {
                pl2[i].Translate(xoffset, 0);
            }
            // The push toward negative x, limited to 100 cells, pulls the copy back into contact.
            // Results below 0 are clamped, so the return is never negative; for example, an offset
            // of 42 with a push of 1.5 returns 40.5.
            xoffset -= DALVEREX.Genamo.BumpDistance.Distance(pl2, pl1, Math.PI, gridsize*100, null);
            if (xoffset < 0)
            {
                xoffset = 0;
            }            
            return xoffset;
        }
    }
}
