/*
 * Draws a jigsaw-style puzzle as CAD polylines. Execute asks for row and column counts in a
 * dialog, then for two corner points, and passes the normalized rectangle to CreatePuzzle.
 * CreatePuzzle first stores a size factor in the static scale field. It then draws evenly spaced
 * interior horizontal and vertical cut lines, each built by PuzzleLine.ComputePuzzleLine2, and
 * finally a closed frame. The static fields are shared by every run: the last accepted rows and
 * columns, one Random, the color and the current scale.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD.Puzzle.Internal;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
    public class CommandPuzzle : IUserCommand
    {
        /// <summary>
        /// Execute copies rows and columns from here into a fresh PuzzleInput for the dialog and
        /// replaces this field only on OK, so cancelling keeps the previous values for the next
        /// run.
        /// </summary>
        static PuzzleInput puzzleInput = new PuzzleInput();
        /// <summary>
        /// A single Random serves every line and every run, so repeated runs produce different
        /// shapes.
        /// </summary>
        static Random r = new Random();
        /// <summary>
        /// A static field initializer reads the current color once, when the class is first
        /// initialized, and all later runs draw in that color.
        /// </summary>
        static int color = CadColor.CurrentColor;
        /// <summary>
        /// The static line builders read this value, so CreatePuzzle must set it before calling
        /// them.
        /// </summary>
        static double scale=1;

        #region IUserCommand Members
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Puzzle;
            unique_id = NY.CH140();
        }


        /// <summary>
        /// Overwrites the caller's first and last points with guide points, then splines through
        /// the whole list at 15 nodes per segment. The list needs at least three points. With 5
        /// points, head[4] is placed dist from head[2] along endTang and head[0] dist from head[2]
        /// along startTang.
        /// </summary>
        public Poly2d CreateNiceHead(List<Point2d> head, double startTang, double endTang, double dist)
        {
            Point2d newpoint = head[head.Count - 3].Polar(endTang, dist);
            head[head.Count - 1] = newpoint;
            newpoint = head[2].Polar(startTang, dist);
            head[0] = newpoint;
            RPSpline spline = new RPSpline(head);
            return spline.ToPoly(15);
        }

        public void Execute()
        {
            PuzzleInput pi = new PuzzleInput();
            pi.Rows = puzzleInput.Rows;
            pi.Columns = puzzleInput.Columns;
            PuzzleForm pf = new PuzzleForm(pi);
            DialogResult dr = pf.ShowDialog();
            // A cancelled dialog returns before any point is asked for.
            if (dr != DialogResult.OK) { return; }
            puzzleInput = pi;
            
            Point2d p1, p2;
            // Feeding both picks into extents normalizes the corners whatever the pick order, e.g.
            // p1=(10,0), p2=(0,5) gives bottom-left (0,0) and top-right (10,5).
            DALVEREX.Genamo.Extents2d ext = new DALVEREX.Genamo.Extents2d();
            if (CoreAPI.GetPoint(out p1, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                if (CoreAPI.GetCorner(out p2, p1, LTF.SpecifyEndPoint, null) == InputResult.OK)
                {
                    ext.Append(p1);
                    ext.Append(p2);
                    Point2d buttomLeft = new Point2d(ext.Left, ext.Bottom);
                    Point2d topRight = new Point2d(ext.Right, ext.Top);
                    CreatePuzzle(buttomLeft, topRight, puzzleInput.Rows, puzzleInput.Columns);
                }
            }
        }

        /// <summary>
        /// For rows=3 and cols=4 it draws 2 horizontal lines, each passed 4 as heads, and 3
        /// vertical lines, each passed 3, plus the frame.
        /// </summary>
        private void CreatePuzzle(Point2d min, Point2d max, int rows, int cols)
        {
            double w = max.x - min.x;
            double h = max.y - min.y;
            Util util = new Util();
            scale=util.GetScale(w, h, rows, cols);
            CreateHorisontalLines(min, max, rows - 1, cols);
            CreateVerticalLines(min, max, cols - 1, rows);
            CreateFrame(min, max);
        }
        private void CreateFrame(Point2d min, Point2d max)
        {
            Poly2d p = new Poly2d();
            p.Add(min.x, min.y);
            p.Add(max.x, min.y);
            p.Add(max.x, max.y);
            p.Add(min.x, max.y);
            p.Closed = true;
            CadAPI.AddPoly(p, color);
        }
        /// <summary>
        /// Line i sits at fraction (i+1)/(count+1) of the width, so count=3 over width 100 gives x
        /// = 25, 50, 75. When count is 0 no line is drawn. Each line runs from top to bottom.
        /// </summary>
        private static void CreateVerticalLines(Point2d min, Point2d max, int count, int heads)
        {
            double width = max.x - min.x;
            for (int i = 0; i < count; i++)
            {
                int temp = i + 1;
                int temp2 = count + 1;
                double X = min.x + ((double)temp / (double)temp2) * width;
                Point2d p1 = new Point2d(X, max.y);
                Point2d p2 = new Point2d(X, min.y);
                CadAPI.AddPoly(PuzzleLine.ComputePuzzleLine2(r, p1, p2, scale, heads), color);
            }
        }
        /// <summary>
        /// Uses the same spacing as the vertical lines, applied to height. Each line runs from left
        /// to right at its y.
        /// </summary>
        private static void CreateHorisontalLines(Point2d min, Point2d max, int count, int heads)
        {
            double height = max.y - min.y;
            for (int i = 0; i < count; i++)
            {
                int temp = i + 1;
                int temp2 = count + 1;
                double y = min.y + ((double)temp / (double)temp2) * height;
                Point2d p1 = new Point2d(min.x, y);
                Point2d p2 = new Point2d(max.x, y);
                CadAPI.AddPoly(PuzzleLine.ComputePuzzleLine2(r, p1, p2, scale, heads), color);
            }
        }
        #endregion
    }
}
